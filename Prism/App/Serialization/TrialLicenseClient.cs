/*
 * Holds a named trace and a shared counter for trial license client logging, and gives ordering
 * and hashing for TrialLicenseOptions values. Both comparison methods order options field by field
 * with ordinal string comparison and stop at the first field that differs. The hash method folds
 * seven string fields into one integer.
 */
using Vallavan.Basis;
using Vallavan.Prism.Site.Trial;

namespace App.Serialization;

static class TrialLicenseLogging
{
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly ATrace Log = Tracers.atrace("TrialLicenseClient");
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static int Counter = 0;
}

static class TrialLicenseOptionsComparer
{
  /// <summary>
  /// Orders by company, then phone, howDidYouLearn, version and machineCode. The first nonzero
  /// ordinal result is returned unchanged, so callers should test only its sign. Each field is
  /// first checked with string equality, so equal strings or two nulls give 0 without an ordinal
  /// call.
  /// </summary>
  internal static int CompareLicenseOptions(TrialLicenseOptions @this, TrialLicenseOptions obj, Microsoft.FSharp.Core.Unit unitVar0)
  {
    int num;
    int num1;
    if (@this.company == obj.company)
    {
      num = 0;
    }
    else
    {
      // Ordinal comparison goes by UTF-16 code units, so "Z" sorts before "a", and a null value
      // sorts before any non-null one.
      num = string.CompareOrdinal(@this.company, obj.company);
    }
    num1 = num;
    if (num1 < 0)
    {
      return num1;
    }
    if (num1 > 0)
    {
      return num1;
    }
    if (@this.phone == obj.phone)
    {
      num = 0;
    }
    else
    {
      num = string.CompareOrdinal(@this.phone, obj.phone);
    }
    num1 = num;
    if (num1 < 0)
    {
      return num1;
    }
    if (num1 > 0)
    {
      return num1;
    }
    if (@this.howDidYouLearn == obj.howDidYouLearn)
    {
      num = 0;
    }
    else
    {
      num = string.CompareOrdinal(@this.howDidYouLearn, obj.howDidYouLearn);
    }
    num1 = num;
    if (num1 < 0)
    {
      return num1;
    }
    if (num1 > 0)
    {
      return num1;
    }
    if (@this.version == obj.version)
    {
      num = 0;
    }
    else
    {
      num = string.CompareOrdinal(@this.version, obj.version);
    }
    num1 = num;
    if (num1 < 0)
    {
      return num1;
    }
    if (num1 > 0)
    {
      return num1;
    }
    if (@this.machineCode == obj.machineCode)
    {
      return 0;
    }
    return string.CompareOrdinal(@this.machineCode, obj.machineCode);
  }

  /// <summary>
  /// Uses the same field order and gives the same results as CompareLicenseOptions. It calls
  /// CompareOrdinal directly on every field, which also gives 0 for equal strings or two nulls.
  /// </summary>
  internal static int CompareLicenseOptionsOrdinal(TrialLicenseOptions @this, TrialLicenseOptions objTemp, Microsoft.FSharp.Core.Unit unitVar0)
  {
    int num = string.CompareOrdinal(@this.company, objTemp.company);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num1 = string.CompareOrdinal(@this.phone, objTemp.phone);
    if (num1 < 0)
    {
      return num1;
    }
    if (num1 > 0)
    {
      return num1;
    }
    int num2 = string.CompareOrdinal(@this.howDidYouLearn, objTemp.howDidYouLearn);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    int num3 = string.CompareOrdinal(@this.version, objTemp.version);
    if (num3 < 0)
    {
      return num3;
    }
    if (num3 > 0)
    {
      return num3;
    }
    return string.CompareOrdinal(@this.machineCode, objTemp.machineCode);
  }

  /// <summary>
  /// Combines seven fields, starting with machineCode and ending with name. Each step computes
  /// constant + fieldHash + (prev &lt;&lt; 6) + (prev &gt;&gt; 2), and a null field adds 0.
  /// </summary>
  internal static int GetLicenseOptionsHashCode(TrialLicenseOptions @this, Microsoft.FSharp.Core.Unit unitVar0)
  {
    int num = 0;
    // Example: the running value starts at 0, so with a null machineCode num2 equals this
    // constant. The shifts only start to matter from the second field on.
    int num1 = -1640531527;
    string str = @this.machineCode;
    int h;
    if (str == null)
    {
      h = 0;
    }
    else
    {
      h = str.GetHashCode();
    }
    // The right shift is arithmetic, so a negative running value keeps its sign bits.
    int num2 = num1 + (h + ((num << 6) + (num >> 2)));
    int num3 = -1640531527;
    str = @this.version;
    int num4;
    if (str == null)
    {
      num4 = 0;
    }
    else
    {
      num4 = str.GetHashCode();
    }
    int num5 = num3 + (num4 + ((num2 << 6) + (num2 >> 2)));
    int num6 = -1640531527;
    str = @this.howDidYouLearn;
    int num7;
    if (str == null)
    {
      num7 = 0;
    }
    else
    {
      num7 = str.GetHashCode();
    }
    int num8 = num6 + (num7 + ((num5 << 6) + (num5 >> 2)));
    int num9 = -1640531527;
    str = @this.phone;
    int num10;
    if (str == null)
    {
      num10 = 0;
    }
    else
    {
      num10 = str.GetHashCode();
    }
    int num11 = num9 + (num10 + ((num8 << 6) + (num8 >> 2)));
    int num12 = -1640531527;
    str = @this.company;
    int num13;
    if (str == null)
    {
      num13 = 0;
    }
    else
    {
      num13 = str.GetHashCode();
    }
    int num14 = num12 + (num13 + ((num11 << 6) + (num11 >> 2)));
    int num15 = -1640531527;
    str = @this.email;
    int num16;
    if (str == null)
    {
      num16 = 0;
    }
    else
    {
      num16 = str.GetHashCode();
    }
    int num17 = num15 + (num16 + ((num14 << 6) + (num14 >> 2)));
    int num18 = -1640531527;
    str = @this.name;
    int num19;
    if (str == null)
    {
      num19 = 0;
    }
    else
    {
      num19 = str.GetHashCode();
    }
    return num18 + (num19 + ((num17 << 6) + (num17 >> 2)));
  }
}
