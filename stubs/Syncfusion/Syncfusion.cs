// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): shared types.
namespace Syncfusion.Blazor
{
    /// <summary>Animation effects named by animation settings; the stand-ins accept and ignore them.</summary>
    public enum AnimationEffect { None, FadeIn }
}
