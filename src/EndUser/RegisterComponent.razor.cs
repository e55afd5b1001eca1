/*
 * A Blazor component that lets the signed-in user pick an event from a dropdown and submit a
 * registration record. When `EventsFieldName` or `Events` is supplied, an empty value is rejected
 * before it is assigned. Initialization resolves the user name from the current HTTP context,
 * fills default values when none are given, and creates a one-field model whose dictionary backs
 * the `EditContext`. A dropdown selection writes the chosen item's text into that dictionary.
 * Submitting adds an id, the user and a combined friendly id, then raises `RecordSubmitted`. The
 * markup is produced by hand-written render-tree calls with fixed sequence numbers.
 */
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Identity.UI.BlazorComponents.Events;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using Syncfusion.Blazor.DropDowns;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser;

public class RegisterComponent : ComponentBase
{
    /// <summary>
    /// The single dropdown field; its `Name` is the key under which the selected event text is
    /// stored in `_records`.
    /// </summary>
    GenericEditFieldModel _editField;
    EditContext _editContext;
    /// <summary>
    /// Form values keyed by field name; it serves as the `EditContext` model and as the payload
    /// handed to `RecordSubmitted`.
    /// </summary>
    Dictionary<string, object> _records;

    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IHttpContextAccessor HttpContextAccessor { get; set; }
    [Parameter] public string EventsFieldName { get; set; } = "Event[CharityEvent]";
    [Parameter] public IList<SelectListItem> Events { get; set; } = default!;
    [Parameter] public EventCallback<RecordSubmitEventArgs> RecordSubmitted { get; set; }
    [Parameter] public Dictionary<string, object> EventRegistrationDefaultValues { get; set; }
    string UserName { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // `TryGetValue` only sees parameters present in this call, so an omitted parameter keeps
        // its previous or default value without being checked.
        if (parameters.TryGetValue(nameof(EventsFieldName), out string? eventsFieldName))
        {
            if (eventsFieldName.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(EventsFieldName));
        }

        if (parameters.TryGetValue(nameof(Events), out IList<SelectListItem>? eventSelectListItems))
        {
            if (eventSelectListItems.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(Events));
        }

        return base.SetParametersAsync(parameters);
    }

    protected override void OnInitialized()
    {
        // Falls back to a claim of type "name" when `Identity.Name` is null; if there is no
        // `HttpContext`, `UserName` stays null.
        UserName = HttpContextAccessor.HttpContext?.User.Identity?.Name ??
                   HttpContextAccessor.HttpContext?.User.Claims.FirstOrDefault(x => x.Type == "name")?.Value;

        if (EventRegistrationDefaultValues.IsNullOrEmpty())
        {
            // For user "u1" the defaults are `FriendlyID` "u1 @ UNKNOWN", `UserFriendlyID` "u1"
            // and `Status` "Active".
            EventRegistrationDefaultValues = new()
            {
                ["FriendlyID"] = UserName + " @ UNKNOWN",
                ["UserFriendlyID"] = UserName,
                ["Status"] = "Active",
            };
        }

        _editField = new(new SelectListFieldDefinition(EventsFieldName, DataInputType.String, Events, true), false);
        // Seeds the field key with an empty string so the key exists before any selection; a null
        // `Name` is stored under "".
        _records = new() { { _editField.Name ?? "", "" } };
        _editContext = new EditContext(_records);
    }

    void HandleValueChange(ChangeEventArgs<string, SelectListItem> args)
    {
        if (args.Value != null) // have to do this check, because `Clear` could be triggered by this event
        {
            _records[_editField.Name] = args.ItemData.Text;
        }
    }

    async Task HandleOnSubmit(EditContext editContext)
    {
        // A new GUID is generated on every submit and serves both as the record's `_id` and as the
        // first argument of the event args.
        string guid = Guid.NewGuid().ToString();

        _records["_id"] = guid;
        _records["UserFriendlyID"] = UserName;
        // Reads the selection under `EventsFieldName`; for example, user "u1" choosing an item
        // with text "Gala" gives "u1 @ Gala".
        _records["FriendlyID"] = $"{_records["UserFriendlyID"]} @ {_records.GetSafeStringValue(EventsFieldName)}";
        
        var args = new RecordSubmitEventArgs(guid, true, _records);

        await RecordSubmitted.InvokeAsync(args);
    }

    /// <summary>
    /// Sequence numbers are literal constants so Blazor's diffing can match frames between renders;
    /// each `Open` call must be paired with its `Close` in reverse order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "container justify-content-center align-self-center");
        builder.AddAttribute(3, "style", "width:400px");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row px-1");
        builder.AddMarkupContent(6, "\n            [ Participant user's profile record goes here ]\n            <br>\n            You are registering as: ");
        builder.AddContent(7, UserName);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n        ");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row px-2");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "b3-form-container");
        builder.AddAttribute(13, "data-test-id", "add-one");

        builder.OpenComponent<EditForm>(14);
        builder.AddComponentParameter(15, "EditContext", _editContext);
        builder.AddComponentParameter(16, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleOnSubmit));
        // The `EditContext` passed to the child content is not used; the nested builder continues
        // the numbering from 18.
        builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenElement(18, "div");
            formBuilder.AddAttribute(19, "class", "px-0 d-flex");
            formBuilder.OpenElement(20, "div");
            formBuilder.AddAttribute(21, "class", "px-0 flex-column flex-fill");
            formBuilder.OpenElement(22, "div");
            formBuilder.AddAttribute(23, "class", "row");
            formBuilder.OpenElement(24, "div");
            formBuilder.AddAttribute(25, "class", "col-md");
            formBuilder.AddAttribute(26, "style", "min-width: 250px");
            formBuilder.OpenElement(27, "div");
            formBuilder.AddAttribute(28, "class", "form-row");

            formBuilder.OpenElement(29, "label");
            formBuilder.AddAttribute(30, "class", "e-control font-weight-bold mt-2 mr-2");
            formBuilder.AddAttribute(31, "for", _editField.SimplifiedName);
            formBuilder.AddContent(32, _editField.DisplayName);
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(33, "\n                                        ");

            formBuilder.OpenElement(34, "div");
            formBuilder.AddAttribute(35, "id", _editField.SimplifiedName);
            // The dropdown has no bound `Value`, so a selection reaches `_records` only through
            // the `ValueChange` handler.
            formBuilder.OpenComponent<SfDropDownList<string, SelectListItem>>(36);
            formBuilder.AddComponentParameter(37, "PopupHeight", "230px");
            formBuilder.AddComponentParameter(38, "DataSource", Events);
            formBuilder.AddComponentParameter(39, "PopupWidth", "");
            formBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(dropDownBuilder =>
            {
                dropDownBuilder.OpenComponent<DropDownListFieldSettings>(41);
                // Maps the dropdown's value to each `SelectListItem`'s `ID` property and its
                // displayed label to the `Text` property.
                dropDownBuilder.AddComponentParameter(42, "Value", "ID");
                dropDownBuilder.AddComponentParameter(43, "Text", "Text");
                dropDownBuilder.CloseComponent();
                dropDownBuilder.AddMarkupContent(44, "\n                                                ");
                dropDownBuilder.OpenComponent<DropDownListEvents<string, SelectListItem>>(45);
                // Creating the callback with `this` as receiver makes the component re-render
                // after `HandleValueChange` runs.
                dropDownBuilder.AddComponentParameter(46, "ValueChange",
                    EventCallback.Factory.Create<ChangeEventArgs<string, SelectListItem>>(this, HandleValueChange));
                dropDownBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            // Closes the five nested divs opened at sequences 27, 24, 22, 20 and 18, innermost
            // first.
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // Closes the form container, the `row px-2` div, the fixed-width container and the
        // outermost div; the profile row was already closed earlier.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
