/*
 * Runs a FluentValidation validator over the enclosing form's EditContext model and turns its
 * failures into that form's validation messages. Initialization subscribes to validation requests
 * and field changes. Each of these clears the store, revalidates the whole model, adds one message
 * per failure keyed by property name, and notifies the form. Dispose removes both subscriptions.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace SharedFrontend.Components;

public class FluentValidator<TModel> : ComponentBase, IDisposable {
  private ValidationMessageStore? _validationMessageStore;

  [CascadingParameter] internal EditContext? EditContext { get; set; }

  [Parameter]
  public required IValidator<TModel> Validator { get; set; }
  
  protected override void OnInitialized() {
    if (EditContext == null) {
      throw new InvalidOperationException($"{nameof(FluentValidator<TModel>)} requires a cascading parameter of type EditContext.");
    }

    _validationMessageStore = new ValidationMessageStore(EditContext);
    EditContext.OnValidationRequested += ValidationRequested;
    EditContext.OnFieldChanged += FieldChanged;
  }

  private void ValidationRequested(object? sender, ValidationRequestedEventArgs e) {
    ValidateModel();
  }

  private void FieldChanged(object? sender, FieldChangedEventArgs e) {
    ValidateModel();
  }

  private void ValidateModel() {
    // Clearing first stops messages from an earlier run from lingering once a field has been
    // corrected.
    _validationMessageStore!.Clear();
    // The cast assumes the EditContext model is a TModel; a model of another type throws here.
    var context = new ValidationContext<TModel>((TModel) EditContext!.Model);
    var validationResults = Validator.Validate(context);
    foreach (var validationFailure in validationResults.Errors) {
      var fieldIdentifier = new FieldIdentifier(EditContext.Model, validationFailure.PropertyName);
      _validationMessageStore.Add(fieldIdentifier, validationFailure.ErrorMessage);
    }

    EditContext.NotifyValidationStateChanged();
    StateHasChanged();
  }

  public void Dispose() {
    EditContext!.OnValidationRequested -= ValidationRequested;
    EditContext.OnFieldChanged -= FieldChanged;
  }
}
