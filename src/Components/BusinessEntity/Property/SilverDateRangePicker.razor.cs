/*
 * Lets a user edit a start and end date, held by the two business entity properties Sbep and
 * EndRangeSbep, through Syncfusion date range pickers. OnParametersSet parses the properties'
 * current text into backing fields and builds the disabled and required attributes. Setting
 * DateTimeValue or EndDateTime goes through Value or EndValue, which report the new date to the
 * cascaded SbeEditState with UpdateItem. The component subscribes to SbeEditState's events in
 * OnInitialized and unsubscribes in Dispose, so SbeEditState must be cascaded before
 * initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Template;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Text.Json;
using Silver.Configuration;
using System.Data.Common;
using System.Linq.Expressions;
using Syncfusion.Blazor.Calendars;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
	public partial class SilverDateRangePicker : SilverSolutionComponentBase, IDisposable
	{

        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; }

        protected override void OnInitialized()
        {
            // Each handler only schedules a re-render through InvokeAsync, so events raised off
            // the renderer's dispatcher still update the view.
            SbeEditState.OnFormValidated += OnFormValidated;
            SbeEditState.OnSbeChange += OnSbeChange;
            SbeEditState.OnEditModeChange += OnEditModeChange;
        }

        private void OnFormValidated()
        {
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The valueChanged flag is not used; only the comparison between the property's stored
        /// value and this component's Value decides whether to render.
        /// </summary>
        private void OnSbeChange(bool valueChanged)
        {
            // Avoid infinit loop
            if (Sbep.Value != Value)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        private void OnEditModeChange()
        {
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Removes exactly the three handlers added in OnInitialized, so the shared edit state
        /// stops calling back into a disposed component.
        /// </summary>
        public void Dispose()
        {
            SbeEditState.OnFormValidated -= OnFormValidated;
            SbeEditState.OnSbeChange -= OnSbeChange;
            SbeEditState.OnEditModeChange -= OnEditModeChange;

        }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [Parameter]
        public string CssStyle { get; set; }

        [Parameter]
        public BepCard BepCard { get; set; }

        private Errors errors;

        private bool Invalid { get; set; }
        private string ValidationError { get; set; }

        private DateTime? dateTimeValue;

        /// <summary>
        /// Reading returns only the backing field, while setting also assigns Value, which is what
        /// tells the edit state about the new start date.
        /// </summary>
        public DateTime? DateTimeValue 
        {
            get
            {
                return dateTimeValue;
            }
            set
            {
                Value = dateTimeValue = value;
            }
        }

        private DateTime? endDateTime;

        public DateTime? EndDateTime
        {
            get
            {
                return endDateTime;
            }
            set
            {
                // Same chain for the end date, but EndValue reports under EndRangeSbep's mapped
                // name and, unlike Value, does not write EndRangeSbep.Value.
                EndValue = endDateTime = value;
            }
        }

        object value;
        object endValue;
        public object Value
        {
            get { return value; }
            set
            {
                // Null is ignored, so clearing the picker never reaches the edit state. The
                // comparison is by reference on object, so a newly boxed DateTime counts as a
                // change even if it equals the old date.
                if (this.value != value && value != null)
                {
                    this.value = value;
                    NotifyChange(Sbep.BaseMappingBaseEntityPropertyName, value);
                    Sbep.Value = value;

                }
            }
        }

        public object EndValue
        {
            get { return endValue; }
            set
            {
                if (endValue != value && value != null)
                {
                    endValue = value;
                    NotifyChange(EndRangeSbep.BaseMappingBaseEntityPropertyName, value);
                }
            }
        }
        
        private void NotifyChange(string propertyName, object value)
        {
            SbeEditState.UpdateItem(propertyName, value);
        }

        /// <summary>
        /// The raw event value is stored as given, not parsed into a DateTime.
        /// </summary>
        void OnInput(ChangeEventArgs arg)
        {
            Value = arg.Value;

        }

        /// <summary>
        /// OpenDatePicker checks this reference before showing the popup.
        /// </summary>
        private SfDateRangePicker<DateTime?> DatePickerObj;

        private SfDateRangePicker<DateTime?> DateTimePickerObj;


        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }

        [Parameter]
        public BusinessEntityProperty EndRangeSbep { get; set; }

        [Parameter]
        public bool CompactView { get; set; }

        public Dictionary<string, object> BepAttributes { get; set; }

        /// <summary>
        /// Errors and attributes are rebuilt on every parameter set, so a parse error from an
        /// earlier render does not linger.
        /// </summary>
        protected override void OnParametersSet()
        {
            errors = new Errors();
            BepAttributes = new Dictionary<string, object>();


            if (Sbep != null)
            {
                // The input is disabled when the mapping forbids editing on update or the property
                // is read-only.
                if (!Sbep.Mapping.Input.EditableOnUpdate || Sbep.ReadOnly)
                {
                    BepAttributes.Add("disabled", true); // for input
                } 
                // Backing fields are written directly here so loading existing dates does not send
                // them back to the edit state as changes. A cleared date (empty text) is no value.
                if (Sbep.ValueToString != "")
                {
                    var parsed = DateTime.TryParse(Sbep.ValueToString, out DateTime date);

                    if (parsed)
                    {
                        dateTimeValue = date;
                        value = date;
                    }
                    else
                    {
                        errors.Add(new Error($"Datatype is {Sbep.Mapping.DataType} and the given value is: {Sbep.ValueToString}"));
                    }
                }
                // The end date is read whenever EndRangeSbep.Value is non-null, while the start
                // date is read when its text is non-empty.
                if (EndRangeSbep.Value != null)
                {
                    var parsed = DateTime.TryParse(EndRangeSbep.ValueToString, out DateTime date);

                    if (parsed)
                    {
                        endDateTime = date;
                        endValue = date;
                    }
                    else
                    {
                        errors.Add(new Error($"Datatype is {EndRangeSbep.Mapping.DataType} and the given value is: {EndRangeSbep.ValueToString}"));
                    }
                }


                // For example, a required Sbep adds required="required" to the attributes passed
                // to the input.
                if (Sbep.Required)
                    BepAttributes.Add("required", "required");
            }

        }

        public bool Validate()
        {
            var valid = true;

            // A value whose text is empty counts as missing. If both properties are missing,
            // ValidationError holds the end property's message, because it is assigned second.
            if (Sbep.Required && (Sbep.Value == null || Sbep.Value.ToString().Length == 0))
            {
                valid = false;
                ValidationError = $"{Sbep.Mapping.Label.LabelText} is Required!";
            }
            if (EndRangeSbep.Required && (EndRangeSbep.Value == null || EndRangeSbep.Value.ToString().Length == 0))
            {
                valid = false;
                ValidationError = $"{EndRangeSbep.Mapping.Label.LabelText} is Required!";
            }

            Invalid = !valid;
            // Invalid and ValidationError are shown after a re-render, which is scheduled on the
            // dispatcher so Validate can be called from outside it.
            InvokeAsync(StateHasChanged);
            return valid;
        }

        /// <summary>
        /// Declared async void, so callers cannot await the popup or see its exceptions.
        /// </summary>
        private async void OpenDatePicker()
        {

            if (DatePickerObj != null)
            {
                await DatePickerObj?.ShowPopupAsync();
            }
        }

        private async void OpenDateTimePicker()
        {

            await DateTimePickerObj?.ShowPopupAsync();
        }

        [Inject]
        IAppState appState { get; set; }

        public string Style { get; set; } = "form-control";
    }
}
