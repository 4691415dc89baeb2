/*
 * Delegate mapping a PrismPageKind to the Type used for that page.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Page;

using System;

public delegate Type ResolvePageType(PrismPageKind pageKind);
