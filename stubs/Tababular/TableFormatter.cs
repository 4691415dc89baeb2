// Stand-in for Tababular's TableFormatter (the package is not served here): formats a sequence of objects as a text table,
// one column per public property of the objects, one row per object.
using System.Collections;
using System.Text;

namespace Tababular;

/// How a table is laid out: at most MaxTableWidth characters wide (cells are cut to fit).
public sealed class Hints
{
    public int? MaxTableWidth { get; set; }
}

public sealed class TableFormatter(Hints hints = null)
{
    public string FormatObjects(object objects)
    {
        var rows = ((IEnumerable)objects).Cast<object>().ToList();
        if (rows.Count == 0) return "";
        var columns = rows[0].GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
        var cells = rows.Select(row => columns.Select(c => (c.GetValue(row)?.ToString() ?? "").Replace('\n', ' ')).ToList()).ToList();
        var widths = columns.Select((c, i) => cells.Max(r => r[i].Length) is var w && w > c.Name.Length ? w : c.Name.Length).ToList();
        if (hints?.MaxTableWidth is int max)
            while (widths.Sum() + 3 * widths.Count + 1 > max && widths.Max() > 3)
                widths[widths.IndexOf(widths.Max())]--;
        string Line(IEnumerable<string> values) =>
            "| " + string.Join(" | ", values.Select((v, i) => (v.Length > widths[i] ? v[..widths[i]] : v).PadRight(widths[i]))) + " |";
        var rule = "+" + string.Join("+", widths.Select(w => new string('-', w + 2))) + "+";
        var table = new StringBuilder().AppendLine(rule).AppendLine(Line(columns.Select(c => c.Name))).AppendLine(rule);
        foreach (var row in cells) table.AppendLine(Line(row));
        return table.AppendLine(rule).ToString();
    }
}
