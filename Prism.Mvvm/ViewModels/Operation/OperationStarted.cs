/*
 * Handler signature taking the sender and an OperationStartedEventArgs instance.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Operation;

public delegate void OperationStarted(object sender, OperationStartedEventArgs args);
