/*
 * One grid row: a base-type counter plus optional extension and customization counters, with their
 * summed Total.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public sealed partial class ObjectTypeRowCountViewModel : ViewModel
{
    public required ObjectTypeCountViewModel Base { get; init; }
    
    [ObservableProperty]
    public partial ObjectTypeCountViewModel? Extension { get; set; }
    
    [ObservableProperty]
    public partial ObjectTypeCountViewModel? Customization { get; set; }

    /// <summary>
    /// Computed on every read; null members add nothing. For example, Base 3, Extension 2 and no
    /// customization give 5.
    /// </summary>
    public int Total
    {
        get
        {
            var result = Base.Count;
            if (Extension is not null) result += Extension.Count;
            if (Customization is not null) result += Customization.Count;
            
            return result;
        }
    }

    /// <summary>
    /// Total has no stored value and raises no change of its own, so this must be called after any
    /// member Count changes. The grid's handleChange does this.
    /// </summary>
    public void TotalChanged()
    {
        OnPropertyChanged(nameof(Total));
    }
}
