using Microsoft.AspNetCore.Components;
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

        [CascadingParameter(Name = "GridBusinessEntityItem")]
        public GridBusinessEntityItem GridBusinessEntityItem { get; set; }

        [Inject]
        IAppState appState { get; set; }

        [Inject]
        ISilverJsHandler silverJsHandler { get; set; }

        [Inject]
        IControllerService controllerService { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "PreserveUrl")]
        public bool PreserveUrl { get; set; }

        protected override void OnInitialized()
        {
            // Subscriptions are removed in Dispose; a new handler added here needs a matching
            // removal there, or the shared state keeps this component alive.
            SbeEditState.PeriorityState.PeriorityChanged += OnPeriorityChanged;
            appState.OnChange += OnAppStateChanged;
            SbeEditState.OnEditModeChange += OnEditModeChanged;
        }

        private void OnPeriorityChanged()
        {
            // Events can come from outside the render context, so the re-render is dispatched
            // through InvokeAsync.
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

        /// <summary>
        /// True only when the first image property holds bytes that pass the image check; later
        /// image properties are not looked at.
        /// </summary>
        private bool HasImage
        {
            get
            {
                var image = SbeEditState.Sbe.Data.Properties.FirstOrDefault(x => x.Mapping.DataType == "oledbimage");
                if(image == null)
                {
                    return false;
                }

                if(SilverFileService.IsValidImage((byte[])image.Value))
                {
                    return true;
                }

                return false;
            }
        }

        private string getFormClass()
        {
            // Any mode not listed falls back to the table layout.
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
            var bep =  SbeEditState.Sbe.Data.Property(propertyName);
            
            return bep;
        }

        private List<BusinessEntityProperty> GetImages()
        {
            var images = SbeEditState.Sbe.Data.Properties.Where(x => x.Mapping.DataType == "oledbimage" && x.Mapping.Input.ControlType == "Thumbnail").ToList();

            return images;
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.ErrorsView>(0);
            __builder.CloseComponent();

            // Fields are laid out only when neither a card nor a grid template applies, or when
            // editing; otherwise the template view takes over, so edit mode always gets the plain
            // field form.
            if ((SbeEditState.Card == null && GridBusinessEntityItem?.TemplateId == null) || SbeEditState.EditMode)
            {
                // Visibility depends on the record's data and the current priority level and
                // required-only flag, so a change to either can change which fields and sections
                // appear.
                var businessEntityPropertySequence = from p in SbeEditState.Sbe.Data.Properties where p.IsVisible(SbeEditState.Sbe.Data, SbeEditState.PeriorityState.Periority, SbeEditState.PeriorityState.RequiredOnly) select p;
                // Fields sharing a header text form one section; fields with an empty header fall
                // into a single group rendered without a header.
                var form = (from item in businessEntityPropertySequence
                            group item by item.Mapping.Label.HeaderText into g
                            select g).AsQueryable();

                __builder.OpenElement(1, "div");
                var __built_class_0 = "BeViewForm-container " + (getFormClass());
                __builder.AddAttribute(2, "class", __built_class_0);
                if (HasImage)
                {
                    __builder.OpenComponent<BeViewImageViewer>(31);
                    __builder.AddComponentParameter(32, "ImageBeps", GetImages());
                    __builder.CloseComponent();
                }
                // Sections are ordered by header text, so an empty header (which sorts first)
                // places the headerless fields at the top.
                foreach (var group in form.OrderBy(x => x.Key))
                {
                    if (group.Key != "")
                    {
                        __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.HeaderView>(3);
                        __builder.AddComponentParameter(4, "Header", group.Key);
                        __builder.CloseComponent();
                    }

                    __builder.OpenElement(5, "div");
                    __builder.AddAttribute(6, "class", "be-outer");

                    __builder.OpenElement(7, "div");
                    __builder.AddAttribute(8, "class", "be-inner");

                    // Within a section, fields follow their mapping's ordinal position, not their
                    // order in the property list.
                    var orderedForm = from item in @group
                                      orderby item.Mapping.OrdinalPosition select item;

                    foreach (var sbep in orderedForm)
                    {
                        // A substring match, so any control type containing this text gets a
                        // lookup input, and this test wins over every check below it.
                        if (sbep.Mapping.Input.ControlType.Contains("CSSilver"))
                        {
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.LookupInput>(9);
                            __builder.AddComponentParameter(10, "Sbep", sbep);
                            // Each captured instance is handed to the edit state, which receives
                            // every rendered input of this kind through the setter.
                            __builder.AddComponentReferenceCapture(11, (__value) =>
                            {
                                SbeEditState.AddToLookupInput = (Silver.Blazor.Components.BusinessEntity.Property.LookupInput)__value;
                            });
                            __builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "SilverFileUploader" && sbep.Mapping.Input.ControlType != "Thumbnail")
                        {
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.FileInput>(12);
                            __builder.AddComponentParameter(13, "LabelBep", sbep);
                            // The uploader labels one property and stores its file in the property
                            // named by the mapping's data storage.
                            __builder.AddComponentParameter(14, "DataBep", GetBep(sbep.Mapping.DataStorage));
                            __builder.AddComponentReferenceCapture(15, (__value) =>
                            {
                                SbeEditState.AddToFileInput = (Silver.Blazor.Components.BusinessEntity.Property.FileInput)__value;
                            });
                            __builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "SliderRange")
                        {
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.SilverSliderRange>(16);
                            __builder.AddComponentParameter(17, "Sbep", sbep);
                            // The range control binds two properties: this one as the start and
                            // the one named by the range end mapping as the end.
                            __builder.AddComponentParameter(18, "EndRangeSbep", GetBep(sbep.Mapping.RangeEndProperty));
                            __builder.AddComponentReferenceCapture(19, (__value) =>
                            {
                                SbeEditState.AddToSilverSliderRanges = (Silver.Blazor.Components.BusinessEntity.Property.SilverSliderRange)__value;
                            });
                            __builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "DateRangePicker")
                        {
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.SilverDateRangePicker>(20);
                            __builder.AddComponentParameter(21, "Sbep", sbep);
                            __builder.AddComponentParameter(22, "EndRangeSbep", GetBep(sbep.Mapping.RangeEndProperty));
                            __builder.AddComponentReferenceCapture(23, (__value) =>
                            {
                                SbeEditState.AddToDateRangePicker = (Silver.Blazor.Components.BusinessEntity.Property.SilverDateRangePicker)__value;
                            });
                            __builder.CloseComponent();
                        }
                        else if (sbep.Mapping.Input.ControlType == "Thumbnail")
                        {
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.ThumbnailInput>(24);
                            __builder.AddComponentParameter(25, "Sbe", SbeEditState.Sbe);
                            __builder.AddComponentParameter(26, "Sbep", sbep);
                            __builder.CloseComponent();
                        }
                        else
                        {
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.SilverInput>(27);
                            __builder.AddComponentParameter(28, "Sbep", sbep);
                            __builder.AddComponentReferenceCapture(29, (__value) =>
                            {
                                SbeEditState.AddInputToList = (Silver.Blazor.Components.BusinessEntity.Property.SilverInput)__value;
                            });
                            __builder.CloseComponent();
                        }
                    }

                    __builder.CloseElement();

                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }
            else
            {
                __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.BeTemplateView>(30);
                __builder.CloseComponent();
            }
        }
    }
}
