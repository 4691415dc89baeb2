/*
 * Holds the node path shown on screen and switches between a full root and a compacted root.
 * Setting IsCompactMode picks which of the two becomes Root and clears or restores Namespace. Each
 * Root change rebuilds Items before the new value is stored. CompactedItems is recomputed from
 * Root on every read. Expansion can only be toggled when the two roots differ in depth, and the
 * command's CanExecute is refreshed whenever either root is assigned.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed partial class NodePathViewModel : ViewModel
{
    /// <summary> 探索起点のステップ </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFullRoot))]
    [NotifyPropertyChangedFor(nameof(IsCompactedRoot))]
    [NotifyPropertyChangedFor(nameof(CompactedItems))]
    public partial NodePathStepViewModel? Root { get; set; }

    /// <summary> <see cref="CompactedRoot"/> の対として扱われる、単にフルの探索起点 </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ToggleExpansionCommand))]
    public partial NodePathStepViewModel? FullRoot { get; set; }

    /// <summary> 簡略化された探索起点 </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ToggleExpansionCommand))]
    public partial NodePathStepViewModel? CompactedRoot { get; set; }

    /// <summary> ナビゲートされようとしている名前空間 </summary>
    [ObservableProperty]
    public partial NamespaceNameViewModel? Namespace { get; set; }

    /// <summary> <see cref="Root"/> にどう影響するかに関わらず、記憶に留めている名前空間 </summary>
    public required NamespaceNameViewModel? RememberNamespace { get; init; }

    /// <summary> 探索パスが存在するコンパイル単位のファイルパス </summary>
    public required string? CompilationUnitFilePath { get; init; }

    /// <summary> コンパクトモードかどうかを表す値を取得または設定します </summary>
    [ObservableProperty]
    public partial bool IsCompactMode { get; set; }

    /// <summary> コンパクトモードにします </summary>
    public void Compact() => IsCompactMode = true;

    /// <summary> フルの探索起点が表示されているかどうか </summary>
    public bool IsFullRoot => Root == FullRoot;
    
    /// <summary> 簡略化された探索起点が表示されているかどうか </summary>
    public bool IsCompactedRoot => !IsFullRoot;
    /// <summary>
    /// This is true only when a compacted root exists and its depth differs from the full root's.
    /// For example, depths 4 and 2 allow toggling, while equal depths do not. A null FullRoot gives
    /// a null depth, which never equals the compacted depth, so it counts as compactable.
    /// </summary>
    public bool IsCompactable => CompactedRoot is not null && FullRoot?.GetDepth() != CompactedRoot?.GetDepth();

    /// <summary> 探索パスをナビゲートするコマンド </summary>
    public required IRelayCommand NavigateCommand { get; init; }

    /// <summary> コンパクトモードを切り替えます </summary>
    [RelayCommand(CanExecute = nameof(CanToggleExpansion))]
    public void ToggleExpansion() => IsCompactMode = !IsCompactMode;

    /// <summary> <see cref="ToggleExpansion"/> を実行できるかどうか </summary>
    public bool CanToggleExpansion() => IsCompactable;

    /// <summary> <see cref="Root"/> のみを要素とする探索起点の一覧を表します。</summary>
    [ObservableProperty]
    public partial ImmutableArray<NodePathStepViewModel> Items { get; set; }

    /// <summary> <see cref="Root"/> 以下を平坦化し、拡張のステップを除いた一覧を取得します。</summary>
    public ImmutableArray<NodePathStepViewModel> CompactedItems
    {
        get
        {
            // The list is the flattened path in pre-order, with module steps left out.
            return [.. Flatten(Root).Where(x => x is not ModuleStepViewModel)];
        }
    }

    /// <summary>
    /// This is a depth-first, pre-order walk: a node comes before its descendants. A null start
    /// yields nothing. A child that is not a step is skipped together with its whole subtree.
    /// </summary>
    internal static IEnumerable<NodePathStepViewModel> Flatten(NodePathStepViewModel? x)
    {
        if (x is null) yield break;

        yield return x;

        foreach (var child in x.Children)
        {
            if (child is not NodePathStepViewModel step) continue;

            foreach (var stepChild in Flatten(step)) yield return stepChild;
        }
    }

    /// <summary>
    /// Items always holds exactly the new root, or is empty for null.
    /// </summary>
    partial void OnRootChanging(NodePathStepViewModel? value)
    {
        if (value is not null) Items = [value];
        else Items = ImmutableArray<NodePathStepViewModel>.Empty;
    }

    partial void OnIsCompactModeChanged(bool value)
    {
        // Compact mode hides the namespace and leaving it restores RememberNamespace. If
        // CompactedRoot is null, entering compact mode sets Root to null and empties Items.
        Root = value ? CompactedRoot : FullRoot;
        Namespace = value ? null : RememberNamespace;
    }
}
