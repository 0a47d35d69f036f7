// Stand-in for the outside library BlazorAnimate (not served by any registry).
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorAnimate
{
    /// <summary>A CSS animation: its keyframes name and the keyframes rule.</summary>
    public sealed record Animation(string Name, string Keyframes);

    public sealed record Easing(string Css);

    public static class Animations
    {
        public static readonly Animation Fade = new("blazor-animate-fade", "@keyframes blazor-animate-fade{from{opacity:0}to{opacity:1}}");
    }

    public static class Easings
    {
        public static readonly Easing EaseInOut = new("ease-in-out");
    }

    /// <summary>Wraps its content in a div that plays the animation once.</summary>
    public class Animate : ComponentBase
    {
        [Parameter] public Animation Animation { get; set; } = Animations.Fade;
        [Parameter] public Easing Easing { get; set; } = Easings.EaseInOut;
        [Parameter] public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(1);
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "style");
            builder.AddContent(1, Animation.Keyframes);
            builder.CloseElement();
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "animate");
            builder.AddAttribute(4, "style", string.Create(CultureInfo.InvariantCulture,
                $"animation:{Animation.Name} {Duration.TotalSeconds}s {Easing.Css} both;"));
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }
}
