/*
 * Turns a byte count into a display number, unit name and format specifier, and rebuilds all four
 * derived properties whenever LengthInBytes changes. The constructor stores the count and then
 * runs the same change hook itself, so the derived values are filled in from the start.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels;

public sealed partial class DataLengthViewModel : ViewModel {
    public DataLengthViewModel(long lengthInBytes) {
        LengthInBytes = lengthInBytes;
        // The generated setter skips its change hook when the new value equals the current one, so
        // for a length of 0 only this call sets the derived properties.
        OnLengthInBytesChanged(lengthInBytes);
    }

    [ObservableProperty] public partial long LengthInBytes { get; set; }

    public double Length { get; private set => SetProperty(ref field, value); }
    public string UnitName { get; private set => SetProperty(ref field, value); } = null!;
    public string Format { get; private set => SetProperty(ref field, value); } = null!;

    public string FormattedLength { get; private set => SetProperty(ref field, value); } = null!;

    /// <summary>
    /// Counts the decimal digits of the magnitude; 0 counts as 1, and anything from 10^18 up counts
    /// as 19.
    /// </summary>
    private static int CountDigits(long value) =>
        value == 0 ? 1 :
        Math.Abs(value) switch {
            <                    10L => 1,
            <                   100L => 2,
            <                  1000L => 3,
            <                 10000L => 4,
            <                100000L => 5,
            <               1000000L => 6,
            <              10000000L => 7,
            <             100000000L => 8,
            <            1000000000L => 9,
            <           10000000000L => 10,
            <          100000000000L => 11,
            <         1000000000000L => 12,
            <        10000000000000L => 13,
            <       100000000000000L => 14,
            <      1000000000000000L => 15,
            <     10000000000000000L => 16,
            <    100000000000000000L => 17,
            <   1000000000000000000L => 18,
            _ => 19,
        };

    partial void OnLengthInBytesChanged(long value) {
        // The unit follows the digit count in decimal steps. For example, 999 has 3 digits and
        // stays 999 B with N0, 12345 has 5 and becomes 12.345 KB shown as 12.3, and anything of 6
        // or more digits is shown in MB, so 5000000000 becomes 5000 MB.
        var (length, unit, format) = CountDigits(value) switch {
            <=3 => ((double)LengthInBytes, "B", "N0"),
            <=5 => (LengthInBytes / 1e3, "KB", "N1"),
            _   => (LengthInBytes / 1e6, "MB", "N1")
        };
        Length = length;
        UnitName = unit;
        Format = format;
        // The specifier is spliced into a composite format, which formats with the current
        // culture.
        FormattedLength = string.Format("{0:" + Format + "}", Length);
    }
}
