using System.Collections.Generic;
using System.Text;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// A part of the LDF text: the whole file, a section, a block, a definition or a schedule
    /// entry, with the properties and the parts inside it. Lines are 0-based.
    /// </summary>
    /// <remarks>
    /// name = value;          a Prop (value without quotes)
    /// name;                  a Prop with an empty value
    /// name, value;           a Prop (entries of a frame or a list)
    /// name { ... }           a Container whose body follows the same rules
    /// name: f1, f2 ...;      a Container (definition) with its fields as Props
    /// name: f1 ... { ... }   a definition with a body
    /// name ... delay n ms;   a Container (schedule entry), also name { ... } delay n ms;
    /// </remarks>
    public class Container
    {
        /// <summary>
        /// A property: name and value of an entry
        /// </summary>
        public class Prop
        {
            private bool isValid;

            public Prop(string name, string value, int line, bool isValid)
            {
                Name = name;
                Value = value;
                Line = line;
                this.isValid = isValid;
            }

            public string Name { get; private set; }
            public string Value { get; private set; }
            public int Line { get; private set; }

            /// <summary>
            /// True when the entry was read whole, up to its ';'.
            /// </summary>
            public bool IsValid()
            {
                return !string.IsNullOrEmpty(Name) && Line >= 0 && isValid;
            }
        }

        private class Token
        {
            public string Text;
            public bool IsString;
            public int Start;
            public int End;
            public int Line;
        }

        private const string Punctuation = "{};,=:";

        private List<Container> containers = new List<Container>();
        private List<Prop> props = new List<Prop>();
        private string text = string.Empty;
        private bool isValid;

        /// <summary>
        /// Builds the model of a whole LDF text.
        /// </summary>
        public Container(string ldfText)
        {
            Name = string.Empty;
            text = ldfText ?? string.Empty;
            isValid = true;
            string clean = StripComments(text);
            List<Token> tokens = Tokenize(clean);
            int pos = 0;
            ParseBody(this, tokens, ref pos, clean);
        }

        private Container(string name, int line)
        {
            Name = name;
            Line = line;
        }

        public string Name { get; private set; }
        public int Line { get; private set; }
        public List<Container> Containers { get { return containers; } }
        public List<Prop> Props { get { return props; } }

        /// <summary>
        /// First part of that name, or null
        /// </summary>
        public Container FindContainer(string name)
        {
            return FindContainer(name, 1);
        }

        /// <summary>
        /// The n-th part of that name (counted from 1), or null
        /// </summary>
        public Container FindContainer(string name, int n)
        {
            foreach (Container container in containers)
            {
                if (container.Name == name && --n == 0)
                {
                    return container;
                }
            }
            return null;
        }

        /// <summary>
        /// First property of that name, or null
        /// </summary>
        public Prop FindProperty(string name)
        {
            return props.Find(x => x.Name == name);
        }

        /// <summary>
        /// True when the part was read whole: named, on a line, its ';' or braces closed.
        /// </summary>
        public bool IsValid()
        {
            return Name != null && Line >= 0 && isValid;
        }

        /// <summary>
        /// The text between the braces of the part (the whole text for the file), or empty.
        /// </summary>
        public string GetText()
        {
            return text;
        }

        /// <summary>
        /// Replaces comments by blanks, keeping every position and line break.
        /// </summary>
        private static string StripComments(string source)
        {
            StringBuilder clean = new StringBuilder(source);
            for (int i = 0; i < clean.Length - 1; i++)
            {
                if (clean[i] == '"')
                {
                    while (++i < clean.Length && clean[i] != '"' && clean[i] != '\n') { }
                }
                else if (clean[i] == '/' && clean[i + 1] == '/')
                {
                    for (; i < clean.Length && clean[i] != '\n'; i++)
                    {
                        clean[i] = ' ';
                    }
                }
                else if (clean[i] == '/' && clean[i + 1] == '*')
                {
                    int end = source.IndexOf("*/", i + 2);
                    end = end < 0 ? clean.Length : end + 2;
                    for (; i < end; i++)
                    {
                        if (clean[i] != '\n')
                        {
                            clean[i] = ' ';
                        }
                    }
                    i--;
                }
            }
            return clean.ToString();
        }

        /// <summary>
        /// Splits the text, its comments already blanked, into tokens with their 0-based lines.
        /// </summary>
        private static List<Token> Tokenize(string clean)
        {
            List<Token> tokens = new List<Token>();
            int line = 0;
            for (int i = 0; i < clean.Length; )
            {
                char c = clean[i];
                if (c == '\n')
                {
                    line++;
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else
                {
                    Token token = new Token { Start = i, Line = line };
                    if (c == '"')
                    {
                        int end = clean.IndexOf('"', i + 1);
                        i = end < 0 ? clean.Length : end + 1;
                        token.IsString = true;
                        token.Text = clean.Substring(token.Start, i - token.Start).Trim('"');
                    }
                    else if (Punctuation.IndexOf(c) >= 0)
                    {
                        i++;
                        token.Text = c.ToString();
                    }
                    else
                    {
                        while (i < clean.Length && !char.IsWhiteSpace(clean[i]) && Punctuation.IndexOf(clean[i]) < 0 && clean[i] != '"')
                        {
                            i++;
                        }
                        token.Text = clean.Substring(token.Start, i - token.Start);
                    }
                    token.End = i;
                    tokens.Add(token);
                }
            }
            return tokens;
        }

        private static bool Is(List<Token> tokens, int pos, string punctuation)
        {
            return pos < tokens.Count && !tokens[pos].IsString && tokens[pos].Text == punctuation;
        }

        /// <summary>
        /// Reads the entries of a body up to its closing brace (not consumed) or the end.
        /// </summary>
        private static void ParseBody(Container parent, List<Token> tokens, ref int pos, string clean)
        {
            while (pos < tokens.Count && !Is(tokens, pos, "}"))
            {
                Token first = tokens[pos];
                if (Punctuation.IndexOf(first.Text) >= 0 && !first.IsString)
                {
                    // a stray ';', ',', '=', ':' or '{' belongs to no entry
                    pos++;
                    continue;
                }
                int start = pos++;
                while (pos < tokens.Count && !Is(tokens, pos, ";") && !Is(tokens, pos, "}") && !(Is(tokens, pos, "{") && !Is(tokens, pos - 1, ",") && !Is(tokens, pos - 1, ":")))
                {
                    if (Is(tokens, pos, "{"))
                    {
                        // a braced value inside a definition, e.g. an init value {0, 0}
                        while (pos < tokens.Count && !Is(tokens, pos, "}")) pos++;
                    }
                    pos++;
                }
                bool closed = Is(tokens, pos, ";");
                bool isDefinition = Is(tokens, start + 1, ":");

                if (Is(tokens, pos, "{"))
                {
                    Container block = new Container(first.Text, first.Line);
                    if (isDefinition)
                    {
                        AddFields(parent, block, tokens, start + 2, pos, clean);
                    }
                    int open = pos++;
                    ParseBody(block, tokens, ref pos, clean);
                    block.isValid = Is(tokens, pos, "}");
                    int close = block.isValid ? tokens[pos].Start : clean.Length;
                    block.text = clean.Substring(tokens[open].End, close - tokens[open].End);
                    if (block.isValid)
                    {
                        pos++;
                        if (pos < tokens.Count && tokens[pos].Text == "delay")
                        {
                            // tail of a schedule entry: delay n ms;
                            while (pos < tokens.Count && !Is(tokens, pos, ";") && !Is(tokens, pos, "}")) pos++;
                            block.isValid = Is(tokens, pos, ";");
                            if (block.isValid) pos++;
                        }
                    }
                    parent.containers.Add(block);
                    continue;
                }

                if (isDefinition || (pos > start + 1 && !Is(tokens, start + 1, ",") && !Is(tokens, start + 1, "=")))
                {
                    // a definition, or a schedule entry such as "Frm1 delay 10 ms;"
                    Container entry = new Container(first.Text, first.Line);
                    entry.isValid = closed;
                    if (isDefinition)
                    {
                        AddFields(parent, entry, tokens, start + 2, pos, clean);
                    }
                    parent.containers.Add(entry);
                }
                else
                {
                    string value = string.Empty;
                    if (pos > start + 1)
                    {
                        int from = tokens[start + 1].End;
                        int to = pos < tokens.Count ? tokens[pos].Start : clean.Length;
                        value = clean.Substring(from, to - from).Replace("\"", string.Empty).Trim();
                    }
                    parent.props.Add(new Prop(first.Text, value, first.Line, closed));
                }
                if (closed)
                {
                    pos++;
                }
            }
        }

        /// <summary>
        /// Adds the comma separated fields of a definition as Props; in Signals the first three
        /// are named size, init value and publisher.
        /// </summary>
        private static void AddFields(Container section, Container definition, List<Token> tokens, int from, int to, string clean)
        {
            string[] names = section.Name == CheckerResources.KeywordLDFSignals
                ? new string[] { CheckerResources.KeywordLINSignalSize, CheckerResources.KeywordLINInitValue, CheckerResources.KeywordLINPublishedBy }
                : new string[0];
            int field = 0;
            int start = from;
            for (int i = from; i <= to; i++)
            {
                if (i < to && Is(tokens, i, "{"))
                {
                    while (i < to && !Is(tokens, i, "}")) i++;
                }
                else if (i == to || Is(tokens, i, ","))
                {
                    if (i > start)
                    {
                        int end = i < tokens.Count ? tokens[i].Start : clean.Length;
                        string value = clean.Substring(tokens[start].Start, end - tokens[start].Start).Trim().Trim('{', '}').Replace("\"", string.Empty).Trim();
                        definition.props.Add(new Prop(field < names.Length ? names[field] : value, value, tokens[start].Line, true));
                    }
                    field++;
                    start = i + 1;
                }
            }
        }
    }
}
