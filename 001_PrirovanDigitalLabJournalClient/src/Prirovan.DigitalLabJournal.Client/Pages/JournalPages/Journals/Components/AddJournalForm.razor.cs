/*
 * Builds the add-journal form by hand as a component tree: a department picker, two required text
 * fields for Name and QMCode, and a submit button, all bound to one request model. Every edit
 * writes straight into that model, and each field change passes it to OnJournalRequestChanged. A
 * valid submit passes it to OnSubmit. The parent reports server errors through
 * ApiExceptionFallback and clears the form through ResetForm, and both act on the inner form
 * captured during rendering.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Departments;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class AddJournalForm : CancelableComponent
{
    [Parameter]
    public Guid? DefaultDepartment { get; set; }

    [Parameter]
    public EventCallback<AddJournalApiRequest> OnSubmit { get; set; }
    
    [Parameter]
    public EventCallback<AddJournalApiRequest> OnJournalRequestChanged { get; set; }

    [Inject]
    private SnackbarManagerApiExceptionProvider _snackBarProvider { get; set; } = null!;
    
    [Inject]
    private DepartmentsManager _departmentsManager { get; set; } = null!;
    
    [Inject]
    private IStringLocalizer<AddJournalPage> _localizer { get; set; } = null!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = null!;

    [Inject]
    private IDialogService _dialogService { get; set; } = null!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = null!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Set by the reference capture in BuildRenderTree when the form component is created, so
    /// ApiExceptionFallback and ResetForm must not run before the first render.
    /// </summary>
    private DrasalixForm<AddJournalApiRequest> _drasalixFormRef = null!;
    
    /// <summary>
    /// The single model behind every input: the bindings write into it and both callbacks hand this
    /// model out, so the parent sees the latest edits.
    /// </summary>
    private AddJournalApiRequest _journalForm = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per call site so the renderer's diff can match frames between
        // renders; gaps between them do no harm, and each nested fragment has its own numbering.
        builder.OpenComponent<DrasalixForm<AddJournalApiRequest>>(0);
        builder.AddComponentParameter(1, "FormModel", _journalForm);
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create(this, new Func<Task>(OnValidSubmitHandler)));
        builder.AddComponentParameter(3, "OnFieldChanged", EventCallback.Factory.Create<FieldChangedEventArgs>(this, OnFieldChangedHandler));
        builder.AddComponentParameter(4, "FormName", "AddJournalForm");
        builder.AddComponentParameter(5, "Localizer", _localizer);
        builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DrasalixFormField>(7);
            formBuilder.AddComponentParameter(8, "Class", "flex-1");
            formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)RenderDepartmentInput);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<DrasalixFormField>(17);
            formBuilder.AddComponentParameter(18, "Class", "flex-1");
            // Name and QMCode share one renderer. The current value is read when this fragment
            // runs and the setter stores edits back: typing "Buffer" sets _journalForm.Name to
            // "Buffer", and the next render passes "Buffer" back in as Value.
            formBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(fieldBuilder =>
                RenderRequiredTextField(fieldBuilder, () => _journalForm.Name, _localizer["Name"].Value,
                    _journalForm.Name, value => _journalForm.Name = value)));
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<DrasalixFormField>(30);
            formBuilder.AddComponentParameter(31, "Class", "flex-1");
            formBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(fieldBuilder =>
                RenderRequiredTextField(fieldBuilder, () => _journalForm.QMCode, _localizer["QM-Code"].Value,
                    _journalForm.QMCode, value => _journalForm.QMCode = value)));
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<DrasalixFormField>(43);
            formBuilder.AddComponentParameter(44, "Class", "flex-1");
            formBuilder.AddAttribute(45, "ChildContent", (RenderFragment)RenderSubmitButton);
            formBuilder.CloseComponent();
        }));
        // Runs when the form component instance is created and gives the public methods below
        // their target.
        builder.AddComponentReferenceCapture(55, value => _drasalixFormRef = (DrasalixForm<AddJournalApiRequest>)value);
        builder.CloseComponent();
    }

    private void RenderDepartmentInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DepartmentInput>(0);
        builder.AddComponentParameter(1, "Label", _localizer["Department"].Value);
        builder.AddComponentParameter(2, "Required", true);
        // The picker takes a nullable Guid while the model and ValueChanged use a plain Guid, so
        // the cast adapts the current value to the parameter type.
        builder.AddComponentParameter(3, "Value", (Guid?)_journalForm.DepartmentId);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => _journalForm.DepartmentId = value));
        // Identifies DepartmentId as the edited field so that validation messages can be matched
        // to it.
        builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<Guid>>)(() => _journalForm.DepartmentId));
        builder.CloseComponent();
    }

    /// <summary>
    /// For points validation at the bound property, while value and setValue form the two-way
    /// binding by hand; the callback targets this component, so it re-renders after each stored
    /// edit.
    /// </summary>
    private void RenderRequiredTextField(RenderTreeBuilder builder, Expression<Func<string>> field, string label, string value, Action<string> setValue)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "For", field);
        builder.AddComponentParameter(2, "Label", label);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Class", "mud-input-required");
        builder.AddComponentParameter(6, "Required", true);
        builder.AddComponentParameter(7, "Value", value);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
    }

    private void RenderSubmitButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        // A submit button makes a click submit the enclosing form instead of running a handler of
        // its own.
        builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
        builder.AddComponentParameter(3, "Color", Color.Success);
        builder.AddComponentParameter(4, "FullWidth", true);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenComponent<MudText>(6);
            buttonBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(8, _localizer["Add"].Value)));
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The default is copied only here, once per instance, so a later change to
        // DefaultDepartment does not move an already initialized form.
        if (DefaultDepartment.HasValue)
        {
            _journalForm.DepartmentId = DefaultDepartment.Value;
        }
    }

    private async Task OnValidSubmitHandler()
    {
        await OnSubmit.InvokeAsync(_journalForm);
    }
    
    /// <summary>
    /// Runs on every field edit and passes the whole model rather than the changed field; the event
    /// arguments are ignored.
    /// </summary>
    private void OnFieldChangedHandler(FieldChangedEventArgs obj)
    {
        OnJournalRequestChanged.InvokeAsync(_journalForm);
    }

    /// <summary>
    /// Called by the parent when the API rejects the request: the same error response goes both to
    /// the inner form's PopulateFormErrors and to the snackbar provider's ShowError.
    /// </summary>
    public void ApiExceptionFallback(ApiErrorResponse apiErrorResponse)
    {
        _drasalixFormRef.PopulateFormErrors(apiErrorResponse);
        _snackBarProvider.ShowError(apiErrorResponse);
    }

    /// <summary>
    /// Delegates to the inner form and needs a completed first render, because the reference is
    /// only set then.
    /// </summary>
    public void ResetForm()
    {
        _drasalixFormRef.ResetForm();
    }
}
