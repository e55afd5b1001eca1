using System.Linq.Expressions;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

/// <summary>
/// Modal form for editing a user's first and last name; ShowDialog binds the form to the record
/// passed in and saves it through UserCommands.
/// </summary>
public class EditUserDialog : ComponentBase
{
    private SfDialog? _editUserDialog;

    [Inject]
    private Client.Admin.IIdentityUserCommands UserCommands { get; set; } = default!;

    [Parameter]
    public EventCallback<(DialogResult, UserRecord)> Closed { get; set; }

    /// <summary>
    /// Replaced by ShowDialog, so edits are written straight into the caller's own UserRecord
    /// instance, not a copy.
    /// </summary>
    UserRecord userRecord = new UserRecord();

    private bool _saveInProgress = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfDialog>(0);
        builder.AddComponentParameter(1, "Width", "400px");
        builder.AddComponentParameter(2, "IsModal", true);
        builder.AddComponentParameter(3, "ShowCloseIcon", true);
        builder.AddComponentParameter(4, "Header", "Edit User");
        // Visibility is never bound; the dialog opens and closes only through ShowAsync and
        // HideAsync on the captured reference.
        builder.AddComponentParameter(5, "Visible", false);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(dialogContent =>
        {
            dialogContent.OpenComponent<DialogTemplates>(7);
            dialogContent.AddAttribute(8, "Content", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(9);
                content.AddComponentParameter(10, "Model", userRecord);
                content.AddComponentParameter(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                // Value, ValueChanged and ValueExpression are set together so each InputText
                // writes back to userRecord and validation can find the field.
                content.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(13);
                    form.CloseComponent();
                    form.OpenComponent<ValidationSummary>(15);
                    form.CloseComponent();

                    form.OpenElement(17, "div");
                    form.AddAttribute(18, "class", "form-group");
                    form.AddMarkupContent(19, "<label for=\"firstName\">First Name</label>");
                    form.OpenComponent<InputText>(20);
                    form.AddComponentParameter(21, "id", "firstName");
                    form.AddComponentParameter(22, "class", "form-control");
                    form.AddComponentParameter(23, "Value", userRecord.FirstName);
                    form.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { userRecord.FirstName = value; }));
                    form.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => userRecord.FirstName));
                    form.CloseComponent();
                    form.CloseElement();

                    form.OpenElement(27, "div");
                    form.AddAttribute(28, "class", "form-group");
                    form.AddMarkupContent(29, "<label for=\"lastName\">Last Name</label>");
                    form.OpenComponent<InputText>(30);
                    form.AddComponentParameter(31, "id", "lastName");
                    form.AddComponentParameter(32, "class", "form-control");
                    form.AddComponentParameter(33, "Value", userRecord.LastName);
                    form.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { userRecord.LastName = value; }));
                    form.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => userRecord.LastName));
                    form.CloseComponent();
                    form.CloseElement();

                    form.OpenElement(37, "div");
                    form.OpenElement(38, "button");
                    form.AddAttribute(39, "type", "submit");
                    form.AddAttribute(40, "class", "btn btn-primary me-2 mr-2");
                    // Both buttons are disabled while a save runs, which stops a second submit or
                    // a cancel during UpdateUser.
                    form.AddAttribute(41, "disabled", _saveInProgress);
                    form.AddContent(42, "Save");
                    form.CloseElement();
                    form.OpenElement(44, "button");
                    form.AddAttribute(45, "type", "button");
                    form.AddAttribute(46, "class", "btn btn-secondary me-2 mr-2");
                    form.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelOutOfDialog));
                    form.AddAttribute(48, "disabled", _saveInProgress);
                    form.AddContent(49, "Cancel");
                    form.CloseElement();
                    if (_saveInProgress)
                    {
                        form.AddMarkupContent(50, "<span>Please wait...</span>");
                    }
                    form.CloseElement();
                }));
                content.CloseComponent();
            }));
            dialogContent.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(51, value => _editUserDialog = (SfDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Must be called after the first render, because _editUserDialog is only assigned by the
    /// reference capture. The saving flag is cleared in case an earlier save did not finish.
    /// </summary>
    public async Task ShowDialog(UserRecord user)
    {
        _saveInProgress = false;
        userRecord = user;
        await _editUserDialog!.ShowAsync();
    }

    private async Task CancelOutOfDialog()
    {
        if (Closed.HasDelegate)
        {
            // Closed fires before the dialog hides, with the same record; any edits already typed
            // are still in it.
            await Closed.InvokeAsync((DialogResult.Cancelled, userRecord));
        }
        await _editUserDialog!.HideAsync();
    }

    /// <summary>
    /// Runs only when data annotations validation passes.
    /// </summary>
    async Task HandleValidSubmit()
    {
        _saveInProgress = true;
        // Re-renders at once so the disabled buttons and wait text show before the awaited update.
        StateHasChanged();
        // If UpdateUser throws, the dialog stays open with _saveInProgress still true; ShowDialog
        // is what resets it.
        await UserCommands.UpdateUser(userRecord);

        if (Closed.HasDelegate)
        {
            // The result reported after a successful save is DialogResult.Cancelled, the same as
            // the Cancel button.
            await Closed.InvokeAsync((DialogResult.Cancelled, userRecord));
        }

        await _editUserDialog!.HideAsync();
        _saveInProgress = false;
    }
}
