/*
 * A step in a node path, kept as a tree node with display flags and a name function. Each step is
 * meant to have at most one step child, so a path forms a chain. AddLastInChain walks that chain
 * to append at its end, and GetDepth measures how far the subtree reaches below this step.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Prism.Mvvm.ViewModels.Tree;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおけるステップの画面表現を司る <see cref="ViewModel"/> </summary>
public abstract partial class NodePathStepViewModel : TreeNodeViewModel
{
    /// <summary> 有効かどうか </summary>
    public bool IsEnabled { get; } = true;

    /// <summary> 探索パスのヘッダーとして簡略化した際の外観 </summary>
    public required HeaderVisualStyle HeaderVisualStyle { get; init; }

    /// <summary> 読むときの構文上の名前で呼べるよう、デフォルトの名前を返す関数 </summary>
    public required Func<NodePathStepViewModel, string> SyntaxNameEvaluator { get; init; }

    /// <summary> 開発者向けの視点になっているかどうか </summary>
    public bool IsDeveloperCentric { get; init; } = false;

    /// <summary> 読むときの構文上の名前で呼べるようにしたもの </summary>
    public string SyntaxName => SyntaxNameEvaluator.Invoke(this);

    /// <summary> コンパクトモードかどうかを表す値を取得または設定します </summary>
    [ObservableProperty]
    private bool isCompactMode;

    /// <summary> ビジュアル拡張から呼び出されるかどうか </summary>
    [ObservableProperty]
    private bool isVisualExtensionImport;

    /// <summary> 離れた先に in コードが存在していないかもしれない場合の、辿る先の翻訳キー </summary>
    [ObservableProperty]
    private string? translationKey;

    /// <summary>
    /// 現在のノードの位置から最も遠い子ノードまでの最大の深さを取得します。
    /// </summary>
    /// <returns>この位置から数えた<see cref="TreeNodeViewModel"/>における最大の深さを返却します。</returns>
    public int GetDepth()
    {
        // The depth counts edges, not nodes: a lone step returns 0, and a chain of three steps
        // returns 2. With branching children, the deepest branch wins through Math.Max.
        var result = 0;
        void Traverse<TNode>(TNode node, int level)
            where TNode : TreeNodeViewModel
        {
            result = Math.Max(result, level);
            foreach (var child in node.Children) Traverse(child, level + 1);
        }

        Traverse(this, 0);
        return result;
    }

    /// <summary> 連結リストの最後の要素の後にステップを追加する </summary>
    public void AddLastInChain(NodePathStepViewModel step)
    {
        // The list patterns decide the case. No children means this step is the tail, so the new
        // step is attached here. Exactly one step child means the walk recurses into it. Two or
        // more children, or a single child that is not a step, match neither case and leave the
        // tree unchanged.
        switch (Children)
        {
            case [] children:
                this.AddChild(step);
                break;
            case [NodePathStepViewModel lastStep]:
                lastStep.AddLastInChain(step);
                break;
        }
    }
}
