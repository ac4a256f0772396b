// Stands in for the outside database library (Vector.COMdbLib): splits LDF text into tokens.
using System.Collections.Generic;

namespace Vector.COMdbLib
{
    internal enum TokenKind { Identifier, Number, String, Symbol, End }

    /// <summary>
    /// A token with its 1-based line; a string's text is without its quotes.
    /// </summary>
    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public int Line;
    }

    /// <summary>
    /// Splits LDF text into identifiers, numbers (decimal, real, 0x hex, signed), strings and the
    /// symbols { } ; : , = %, skipping white space and // and /* */ comments. The list always ends
    /// with an End token.
    /// </summary>
    internal static class LDFTokenizer
    {
        public static List<Token> Tokenize(string text, List<DatabaseMessage> messages)
        {
            List<Token> tokens = new List<Token>();
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                char next = i + 1 < text.Length ? text[i + 1] : '\0';
                int start = i;
                TokenKind kind;
                if (c == '\n')
                {
                    line++;
                    i++;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '/' && next == '/')
                {
                    while (i < text.Length && text[i] != '\n')
                    {
                        i++;
                    }
                    continue;
                }
                if (c == '/' && next == '*')
                {
                    int end = text.IndexOf("*/", i + 2);
                    if (end < 0)
                    {
                        Error(messages, line, "Comment not closed", "/*");
                        end = text.Length;
                    }
                    for (; i < end; i++)
                    {
                        line += text[i] == '\n' ? 1 : 0;
                    }
                    i = end + 2;
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    kind = TokenKind.Identifier;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }
                }
                else if (char.IsDigit(c) || ((c == '-' || c == '+' || c == '.') && char.IsDigit(next)))
                {
                    kind = TokenKind.Number;
                    i++;
                    if (c == '0' && (next == 'x' || next == 'X'))
                    {
                        i++;
                        while (i < text.Length && char.IsAsciiHexDigit(text[i]))
                        {
                            i++;
                        }
                    }
                    else
                    {
                        while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                        {
                            i++;
                        }
                        if (i + 1 < text.Length && (text[i] == 'e' || text[i] == 'E'))
                        {
                            int digits = i + 1 + (text[i + 1] == '-' || text[i + 1] == '+' ? 1 : 0);
                            if (digits < text.Length && char.IsDigit(text[digits]))
                            {
                                for (i = digits; i < text.Length && char.IsDigit(text[i]); i++)
                                {
                                }
                            }
                        }
                    }
                }
                else if (c == '"')
                {
                    kind = TokenKind.String;
                    int end = text.IndexOf('"', i + 1);
                    int endOfLine = text.IndexOf('\n', i + 1);
                    if (end < 0 || (endOfLine >= 0 && endOfLine < end))
                    {
                        Error(messages, line, "String not closed", "\"");
                        end = endOfLine < 0 ? text.Length : endOfLine;
                        tokens.Add(new Token { Kind = kind, Text = text.Substring(i + 1, end - i - 1).TrimEnd('\r'), Line = line });
                        i = end;
                        continue;
                    }
                    tokens.Add(new Token { Kind = kind, Text = text.Substring(i + 1, end - i - 1), Line = line });
                    i = end + 1;
                    continue;
                }
                else if ("{};:,=%".IndexOf(c) >= 0)
                {
                    kind = TokenKind.Symbol;
                    i++;
                }
                else
                {
                    Error(messages, line, "Invalid character", c.ToString());
                    i++;
                    continue;
                }
                tokens.Add(new Token { Kind = kind, Text = text.Substring(start, i - start), Line = line });
            }
            tokens.Add(new Token { Kind = TokenKind.End, Text = "end of file", Line = line });
            return tokens;
        }

        private static void Error(List<DatabaseMessage> messages, int line, string description, string source)
        {
            messages.Add(new DatabaseMessage { IsError = true, Code = LDFParser.CodeError, Line = line, Description = description, Source = source });
        }
    }
}
