// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux: runs one pipeline made of the commands GSI sends, with the parameters it uses:
//   Get-HotFix                                   (instances of root\cimv2 Win32_QuickFixEngineering)
//   Get-CimInstance -ClassName <class>           (instances of a root\cimv2 class)
//   Get-WmiObject [-Namespace <ns>] -Query 'select * from <class>'
//   (<pipeline>).<Property>                      (as the first element only)
//   Sort-Object -Property <p>, Format-Wide -Property <p> -Column <n>, Out-String [-Stream]
// Out-String lays text out as Windows PowerShell 5.1 does at width 120: Format-Wide rows, WMI objects
// in list view ("Name : Value" blocks), other objects as their text; lines end with "\r\n".
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    internal sealed class ScriptRunner
    {
        private const int OutputWidth = 120;

        private const string NotRecognized = "The term '{0}' is not recognized as the name of a cmdlet, function, script file, " +
            "or operable program. Check the spelling of the name, or if a path was included, verify that the path is correct " +
            "and try again. (This stand-in for Windows PowerShell runs only Get-HotFix, Get-CimInstance, Get-WmiObject, " +
            "Sort-Object, Format-Wide and Out-String.)";

        private readonly WmiRepository _repository;
        private readonly Collection<ErrorRecord> _errors;

        public ScriptRunner(WmiRepository repository, Collection<ErrorRecord> errors)
        {
            _repository = repository;
            _errors = errors;
        }

        public List<object> Run(string pipeline)
        {
            var objects = new List<object>();
            if (string.IsNullOrWhiteSpace(pipeline))
            {
                return objects;
            }
            var stages = SplitPipeline(pipeline);
            for (var i = 0; i < stages.Count; i++)
            {
                objects = RunStage(stages[i].Trim(), i == 0, objects);
            }
            return objects;
        }

        private List<object> RunStage(string stage, bool first, List<object> input)
        {
            var member = Regex.Match(stage, @"^\((.*)\)\.(\w+)$", RegexOptions.Singleline);
            if (member.Success && first)
            {
                return GetMember(Run(member.Groups[1].Value), member.Groups[2].Value, stage);
            }

            var tokens = Regex.Matches(stage, @"'[^']*'|""[^""]*""|[^\s'""]+").Cast<Match>().Select(m => m.Value).ToList();
            if (tokens.Count == 0)
            {
                throw Unsupported(stage);
            }
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 1; i < tokens.Count; i++)
            {
                if (!tokens[i].StartsWith("-") || tokens[i].Length == 1)
                {
                    throw Unsupported(stage);
                }
                var hasValue = i + 1 < tokens.Count && !tokens[i + 1].StartsWith("-");
                parameters[tokens[i].Substring(1)] = hasValue ? tokens[++i].Trim('\'', '"') : null;
            }

            switch (tokens[0].ToLowerInvariant())
            {
                case "get-hotfix":
                    Allow(parameters, stage);
                    return _repository.GetInstances(WmiRepository.DefaultNamespace, "Win32_QuickFixEngineering");
                case "get-ciminstance":
                    Allow(parameters, stage, "ClassName");
                    return _repository.GetInstances(WmiRepository.DefaultNamespace, Value(parameters, "ClassName", stage));
                case "get-wmiobject":
                    Allow(parameters, stage, "Namespace", "Query");
                    return GetWmiObject(parameters.ContainsKey("Namespace") ? Value(parameters, "Namespace", stage) : WmiRepository.DefaultNamespace,
                        Value(parameters, "Query", stage), stage);
                case "sort-object":
                    Allow(parameters, stage, "Property");
                    var sortProperty = Value(parameters, "Property", stage);
                    return input.OrderBy(o => (o as WmiInstance)?.GetValue(sortProperty), StringComparer.CurrentCultureIgnoreCase).ToList();
                case "format-wide":
                    Allow(parameters, stage, "Property", "Column");
                    int columns;
                    if (!int.TryParse(Value(parameters, "Column", stage), out columns) || columns < 1)
                    {
                        throw Unsupported(stage);
                    }
                    return FormatWide(input, Value(parameters, "Property", stage), columns);
                case "out-string":
                    Allow(parameters, stage, "Stream");
                    if (parameters.ContainsKey("Stream") && parameters["Stream"] != null)
                    {
                        throw Unsupported(stage);
                    }
                    var lines = OutStringLines(input);
                    return parameters.ContainsKey("Stream")
                        ? lines.Cast<object>().ToList()
                        : new List<object> { string.Concat(lines.Select(l => l + "\r\n")) };
                default:
                    throw new NotSupportedException(string.Format(NotRecognized, tokens[0]));
            }
        }

        /// <summary>
        /// A missing namespace is a non-terminating error, as in PowerShell: it goes to the Error stream
        /// and the pipeline goes on with no objects.
        /// </summary>
        private List<object> GetWmiObject(string wmiNamespace, string query, string stage)
        {
            var select = Regex.Match(query, @"^\s*select\s+\*\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!select.Success)
            {
                throw Unsupported(stage);
            }
            if (!_repository.NamespaceExists(wmiNamespace))
            {
                _errors.Add(new ErrorRecord(new InvalidOperationException(string.Format("Invalid namespace \"{0}\"", wmiNamespace))));
                return new List<object>();
            }
            return _repository.GetInstances(wmiNamespace, select.Groups[1].Value);
        }

        /// <summary>
        /// Member access enumerates: each instance that has the property gives its value.
        /// </summary>
        private static List<object> GetMember(List<object> objects, string property, string stage)
        {
            var values = new List<object>();
            foreach (var item in objects)
            {
                var instance = item as WmiInstance;
                if (instance == null)
                {
                    throw Unsupported(stage);
                }
                var value = instance.GetValue(property);
                if (value != null)
                {
                    values.Add(value);
                }
            }
            return values;
        }

        /// <summary>
        /// Rows of `columns` cells, each cell padded (or cut with "...") to an equal share of the width;
        /// framed by the blank lines Windows PowerShell writes around a wide view.
        /// </summary>
        private static List<object> FormatWide(List<object> input, string property, int columns)
        {
            if (input.Count == 0)
            {
                return new List<object>();
            }
            var cellWidth = Math.Max(4, (OutputWidth - (columns - 1)) / columns);
            var cells = input.Select(o => (o as WmiInstance)?.GetValue(property) ?? string.Empty)
                .Select(v => v.Length > cellWidth ? v.Substring(0, cellWidth - 3) + "..." : v.PadRight(cellWidth))
                .ToList();
            var lines = new List<string> { string.Empty, string.Empty };
            for (var i = 0; i < cells.Count; i += columns)
            {
                lines.Add(string.Join(" ", cells.Skip(i).Take(columns)).TrimEnd());
            }
            lines.Add(string.Empty);
            return new List<object> { new FormattedLines(lines) };
        }

        /// <summary>
        /// Consecutive WMI instances form one list view: two blank lines, each instance's "Name : Value"
        /// lines (names padded to the longest in that instance) followed by a blank line, a closing blank line.
        /// </summary>
        private static List<string> OutStringLines(List<object> input)
        {
            var lines = new List<string>();
            for (var i = 0; i < input.Count; i++)
            {
                var formatted = input[i] as FormattedLines;
                if (formatted != null)
                {
                    lines.AddRange(formatted.Lines);
                }
                else if (input[i] is WmiInstance)
                {
                    lines.Add(string.Empty);
                    lines.Add(string.Empty);
                    for (; i < input.Count && input[i] is WmiInstance; i++)
                    {
                        var properties = ((WmiInstance) input[i]).Properties;
                        var nameWidth = properties.Max(p => p.Key.Length);
                        lines.AddRange(properties.Select(p => p.Key.PadRight(nameWidth) + " : " + p.Value));
                        lines.Add(string.Empty);
                    }
                    lines.Add(string.Empty);
                    i--;
                }
                else if (input[i] != null)
                {
                    lines.Add(input[i].ToString());
                }
            }
            return lines;
        }

        /// <summary>
        /// Splits at the pipes that are outside quotes and parentheses.
        /// </summary>
        private static List<string> SplitPipeline(string pipeline)
        {
            var stages = new List<string>();
            var current = new StringBuilder();
            var quote = '\0';
            var depth = 0;
            foreach (var c in pipeline)
            {
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '(' || c == ')')
                {
                    depth += c == '(' ? 1 : -1;
                }
                else if (c == '|' && depth == 0)
                {
                    stages.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            stages.Add(current.ToString());
            return stages;
        }

        private static void Allow(Dictionary<string, string> parameters, string stage, params string[] names)
        {
            if (parameters.Keys.Any(k => !names.Contains(k, StringComparer.OrdinalIgnoreCase)))
            {
                throw Unsupported(stage);
            }
        }

        private static string Value(Dictionary<string, string> parameters, string name, string stage)
        {
            string value;
            if (!parameters.TryGetValue(name, out value) || value == null)
            {
                throw Unsupported(stage);
            }
            return value;
        }

        private static Exception Unsupported(string stage)
        {
            return new NotSupportedException(string.Format("'{0}' is not supported by this stand-in for Windows PowerShell.", stage));
        }

        /// <summary>
        /// The text a Format-* command hands on to Out-String.
        /// </summary>
        private sealed class FormattedLines
        {
            public FormattedLines(List<string> lines)
            {
                Lines = lines;
            }

            public List<string> Lines { get; }
        }
    }
}
