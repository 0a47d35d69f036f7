/*
 * Renders one business entity either as a grouped list of input components or, when a card or grid
 * template applies and the entity is not being edited, as a BeTemplateView. Visible properties of
 * SbeEditState.Sbe.Data are filtered by the current priority settings and grouped by label header
 * text. Each group is laid out under an optional header, with its properties in ordinal order.
 * Each property's control type picks the input component, and most inputs are handed to
 * SbeEditState through reference captures as they render. Changes to priority, app state or edit
 * mode re-render the form through subscriptions made in OnInitialized and released in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.Dashboard.Grid;
using Silver.Services;
using Silver.Services.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public partial class BeViewForm : SilverSolutionComponentBase, IDisposable
    {
        [Inject] IValueEvaluatorService valEvaluatorService { get; set; }

        /// <summary>
        /// Only TemplateId is read. The null-conditional access makes a missing grid item count the
        /// same as one with no template.
        /// </summary>
        [CascadingParameter(Name = "GridBusinessEntityItem")]
        public GridBusinessEntityItem GridBusinessEntityItem { get; set; }

        [Inject]
        IAppState appState { get; set; }

        [Inject]
        ISilverJsHandler silverJsHandler { get; set; }

        [Inject]
        IControllerService controllerService { get; set; }

        /// <summary>
        /// This must be supplied as a cascading value, because OnInitialized, Dispose and
        /// BuildRenderTree all read through it.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "PreserveUrl")]
        public bool PreserveUrl { get; set; }

        protected override void OnInitialized()
        {
            // Each subscription here has a matching unsubscription in Dispose, and the two lists
            // must stay in step. Otherwise the shared state objects keep a reference to this
            // component and go on calling its handlers after it is disposed.
            SbeEditState.PeriorityState.PeriorityChanged += OnPeriorityChanged;
            appState.OnChange += OnAppStateChanged;
            SbeEditState.OnEditModeChange += OnEditModeChanged;
        }

        private void OnPeriorityChanged()
        {
            // InvokeAsync moves the re-render onto the renderer's dispatcher, since these events
            // can be raised outside this component's own render cycle.
            InvokeAsync(StateHasChanged);
        }

        private void OnAppStateChanged()
        {
            InvokeAsync(StateHasChanged);
        }

        private void OnEditModeChanged()
        {
            InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            SbeEditState.PeriorityState.PeriorityChanged -= OnPeriorityChanged;
            appState.OnChange -= OnAppStateChanged;
            SbeEditState.OnEditModeChange -= OnEditModeChanged;
        }

        private bool HasImage
        {
            get
            {
                // Only the first property with data type oledbimage decides the answer, whatever
                // its control type. GetImages, by contrast, collects every oledbimage property
                // whose control is Thumbnail.
                var image = SbeEditState.Sbe.Data.Properties.FirstOrDefault(x => x.Mapping.DataType == "oledbimage");
                if(image == null)
                {
                    return false;
                }

                // The value is cast to a byte array and checked by SilverFileService.IsValidImage,
                // so an image property holding no valid image data hides the viewer.
                if(SilverFileService.IsValidImage((byte[])image.Value))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Maps the app-wide view mode to the container's CSS class. Compact adds a Compact class
        /// to Table, List uses Form, and Table or any other mode falls back to Table.
        /// </summary>
        private string getFormClass()
        {
            switch(appState.FormView)
            {
                case FormViewMode.Table:
                    return "Table";
                case FormViewMode.Compact:
                    return "Table Compact";
                case FormViewMode.List:
                    return "Form";
                default:
                    return "Table";
            }
        }

        private BusinessEntityProperty GetBep(string propertyName)
        {
            return SbeEditState.Sbe.Data.Property(propertyName);
        }

        private List<BusinessEntityProperty> GetImages()
        {
            return SbeEditState.Sbe.Data.Properties.Where(x => x.Mapping.DataType == "oledbimage" && x.Mapping.Input.ControlType == "Thumbnail").ToList();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ErrorsView>(0);
            builder.CloseComponent();

            // The field form shows when there is neither a card nor a grid template id, or
            // whenever edit mode is on. For example, a card-backed entity shows BeTemplateView
            // until EditMode is set, and then it switches to these inputs.
            if ((SbeEditState.Card == null && GridBusinessEntityItem?.TemplateId == null) || SbeEditState.EditMode)
            {
                // Visibility depends on the entity data and on the current priority and
                // required-only settings, so a priority change re-filters the fields on the next
                // render.
                var businessEntityPropertySequence = from p in SbeEditState.Sbe.Data.Properties where p.IsVisible(SbeEditState.Sbe.Data, SbeEditState.PeriorityState.Periority, SbeEditState.PeriorityState.RequiredOnly) select p;
                var form = from item in businessEntityPropertySequence
                           group item by item.Mapping.Label.HeaderText;

                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "BeViewForm-container " + getFormClass());
                if (HasImage)
                {
                    builder.OpenComponent<BeViewImageViewer>(31);
                    builder.AddComponentParameter(32, "ImageBeps", GetImages());
                    builder.CloseComponent();
                }
                // Groups are ordered by header text with the default string comparer. An empty
                // header therefore sorts before any named one, and its unlabelled properties come
                // first.
                foreach (var group in form.OrderBy(x => x.Key))
                {
                    // An empty header text gets no HeaderView, only the field block.
                    if (group.Key != "")
                    {
                        builder.OpenComponent<HeaderView>(3);
                        builder.AddComponentParameter(4, "Header", group.Key);
                        builder.CloseComponent();
                    }

                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "class", "be-outer");

                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "be-inner");

                    var orderedForm = from item in @group
                                      orderby item.Mapping.OrdinalPosition select item;

                    foreach (var sbep in orderedForm)
                    {
                        // Branch order matters here. A control type that contains CSSilver
                        // anywhere is taken as a lookup before the exact-match checks below, and
                        // anything unmatched falls through to SilverInput.
                        if (sbep.Mapping.Input.ControlType.Contains("CSSilver"))
                        {
                            builder.OpenComponent<LookupInput>(9);
                            builder.AddComponentParameter(10, "Sbep", sbep);
                            // Each rendered lookup is passed to SbeEditState through
                            // AddToLookupInput, which makes the live instance reachable through
                            // the shared edit state. The captures below do the same for their own
                            // component kinds.
                            builder.AddComponentReferenceCapture(11, (component) =>
                            {
                                SbeEditState.AddToLookupInput = (LookupInput)component;
                            });
                            builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "SilverFileUploader" && sbep.Mapping.Input.ControlType != "Thumbnail")
                        {
                            builder.OpenComponent<FileInput>(12);
                            builder.AddComponentParameter(13, "LabelBep", sbep);
                            // The label comes from this property, while the data property is the
                            // one named by its Mapping.DataStorage.
                            builder.AddComponentParameter(14, "DataBep", GetBep(sbep.Mapping.DataStorage));
                            builder.AddComponentReferenceCapture(15, (component) =>
                            {
                                SbeEditState.AddToFileInput = (FileInput)component;
                            });
                            builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "SliderRange")
                        {
                            builder.OpenComponent<SilverSliderRange>(16);
                            builder.AddComponentParameter(17, "Sbep", sbep);
                            // Range controls take a second property, named by
                            // Mapping.RangeEndProperty, for the end of the range; the date range
                            // picker below does the same.
                            builder.AddComponentParameter(18, "EndRangeSbep", GetBep(sbep.Mapping.RangeEndProperty));
                            builder.AddComponentReferenceCapture(19, (component) =>
                            {
                                SbeEditState.AddToSilverSliderRanges = (SilverSliderRange)component;
                            });
                            builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "DateRangePicker")
                        {
                            builder.OpenComponent<SilverDateRangePicker>(20);
                            builder.AddComponentParameter(21, "Sbep", sbep);
                            builder.AddComponentParameter(22, "EndRangeSbep", GetBep(sbep.Mapping.RangeEndProperty));
                            builder.AddComponentReferenceCapture(23, (component) =>
                            {
                                SbeEditState.AddToDateRangePicker = (SilverDateRangePicker)component;
                            });
                            builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "Thumbnail")
                        {
                            // Thumbnail inputs receive the whole entity as well as the property,
                            // and they are not captured into SbeEditState.
                            builder.OpenComponent<ThumbnailInput>(24);
                            builder.AddComponentParameter(25, "Sbe", SbeEditState.Sbe);
                            builder.AddComponentParameter(26, "Sbep", sbep);
                            builder.CloseComponent();
                        }
                        else
                        {
                            builder.OpenComponent<SilverInput>(27);
                            builder.AddComponentParameter(28, "Sbep", sbep);
                            builder.AddComponentReferenceCapture(29, (component) =>
                            {
                                SbeEditState.AddInputToList = (SilverInput)component;
                            });
                            builder.CloseComponent();
                        }
                    }

                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<BeTemplateView>(30);
                builder.CloseComponent();
            }
        }
    }
}
