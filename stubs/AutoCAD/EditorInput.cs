// Stand-in for AutoCAD (Autodesk.AutoCAD.EditorInput): the command line, on standard output and standard input.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message) => Console.Write(message);

        /// <summary>
        /// Reads answers from standard input, and end of input gives Cancel; a keyword must be
        /// typed in full in any case, where AutoCAD also accepts abbreviations.
        /// </summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                Console.Write(options.Message);
                string answer = Console.ReadLine();
                if (answer == null)
                    return new PromptResult(PromptStatus.Cancel, null);
                if (answer.Trim().Length == 0)
                    answer = options.Keywords.Default;
                string keyword = options.Keywords.Find(answer);
                if (keyword != null)
                    return new PromptResult(PromptStatus.OK, keyword);
                Console.WriteLine("\nInvalid option keyword.");
            }
        }
    }

    public class PromptKeywordOptions
    {
        public PromptKeywordOptions(string messageAndKeywords) => Message = messageAndKeywords;

        internal string Message { get; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class KeywordCollection
    {
        private readonly List<string> keywords = new List<string>();

        public string Default { get; set; }

        public void Add(string globalName) => keywords.Add(globalName);

        internal string Find(string answer) =>
            keywords.Find(k => string.Equals(k, answer?.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public enum PromptStatus
    {
        Cancel,
        OK
    }
}
