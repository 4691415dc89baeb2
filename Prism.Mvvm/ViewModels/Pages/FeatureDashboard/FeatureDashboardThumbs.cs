/*
 * Declares Thumbs, a two-case choice: Up, or Down.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Pages.FeatureDashboard;

public enum Thumbs { Up, Down }
