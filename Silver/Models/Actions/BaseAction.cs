/*
 * Base of every action step. System.Text.Json reads "$type" to choose the class, so "Delay"
 * becomes a DelayAction, and JSON without "$type" gives a plain BaseAction.
 */
using System.Text.Json.Serialization;

namespace Silver.Models.Actions
{
    /// <summary>
    /// One step of an action; the JSON names its kind in "$type".
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "$type")]
    [JsonDerivedType(typeof(AlertAction), "Alert")]
    [JsonDerivedType(typeof(ConfirmAction), "Confirm")]
    [JsonDerivedType(typeof(InputAction), "Input")]
    [JsonDerivedType(typeof(UpdateEntityFormAction), "EntityForm")]
    [JsonDerivedType(typeof(DownloadFileAction), "Download")]
    [JsonDerivedType(typeof(SetPropertyAction), "SetProperty")]
    [JsonDerivedType(typeof(DelayAction), "Delay")]
    [JsonDerivedType(typeof(ReturnAction), "Return")]
    public class BaseAction
    {
        /// <summary>
        /// Kept out of JSON, so each deserialized step starts with an empty list.
        /// </summary>
        [JsonIgnore]
        public List<ActionVariable> LocalVariables { get; set; } = new();
    }
}
