// Stand-in of the MediaPipe plugin's text-format reading of graph configs: a small protobuf text format parser.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Mediapipe
{
    public static class TextFormat
    {
        /// <summary>The extensions a text may name in <c>[...]</c>: the calculator options of this plugin.</summary>
        static readonly FieldDescriptor[] s_Extensions = CalculatorsReflection.Descriptor.MessageTypes
            .SelectMany(message => message.Extensions.UnorderedExtensions).ToArray();

        /// <summary>
        /// Reads protobuf text format: <c>field: value</c>, <c>field { ... }</c> (or <c>&lt; ... &gt;</c>),
        /// <c>[extension] { ... }</c>, optional <c>,</c> or <c>;</c> separators and <c>#</c> comments. The text is
        /// written into wire format and parsed by the parser, so an extension its registry lacks stays unknown.
        /// </summary>
        public static T ParseFromTextFormat<T>(this MessageParser<T> parser, string text) where T : IMessage<T>
        {
            var reader = new Reader(text);
            return parser.ParseFrom(reader.ReadMessage(parser.ParseFrom(ByteString.Empty).Descriptor, null));
        }

        class Reader
        {
            readonly string m_Text;
            int m_Position;
            string m_Token; // null at the end; "\"" for a string literal, whose bytes are in m_String
            byte[] m_String;

            public Reader(string text)
            {
                m_Text = text;
                Next();
            }

            /// <summary>Reads fields up to the closing token <paramref name="end"/> (null: the end of the text), consumed.</summary>
            public byte[] ReadMessage(MessageDescriptor descriptor, string end)
            {
                var stream = new MemoryStream();
                var output = new CodedOutputStream(stream);
                while (m_Token != end)
                {
                    // A singular field given twice is written twice, and the wire parse keeps the
                    // last scalar or merges the two messages, where protobuf's C++ text parser
                    // reports the repeat as an error.
                    FieldDescriptor field;
                    if (Accept("["))
                    {
                        // The name may hold only letters, digits and "_-+.", so a bracketed type
                        // URL for an Any field stops at its '/' on Expect, though protobuf's text
                        // format accepts that form.
                        var name = Identifier();
                        Expect("]");
                        field = s_Extensions.FirstOrDefault(extension => extension.FullName == name
                            && extension.ExtendeeType.FullName == descriptor.FullName)
                            ?? throw Error($"unknown extension [{name}] of {descriptor.FullName}");
                    }
                    else
                    {
                        var name = Identifier();
                        field = descriptor.FindFieldByName(name) ?? throw Error($"{descriptor.FullName} has no field \"{name}\"");
                    }
                    var colon = Accept(":");
                    if (field.FieldType == FieldType.Message)
                    {
                        var close = Accept("{") ? "}" : Accept("<") ? ">" : throw Error($"expected '{{' after {field.Name}");
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.LengthDelimited);
                        output.WriteBytes(ByteString.CopyFrom(ReadMessage(field.MessageType, close)));
                    }
                    else if (!colon)
                    {
                        throw Error($"expected ':' after {field.Name}");
                    }
                    else
                    {
                        // A scalar value is one token here, so the short repeated form, a colon
                        // followed by a bracketed list of values, fails at '[' in Identifier,
                        // unlike protobuf's parser, which reads such a list as several values.
                        WriteValue(output, field);
                    }
                    if (!Accept(","))
                    {
                        Accept(";");
                    }
                }
                if (end != null)
                {
                    Next();
                }
                output.Flush();
                return stream.ToArray();
            }

            void WriteValue(CodedOutputStream output, FieldDescriptor field)
            {
                switch (field.FieldType)
                {
                    case FieldType.String:
                    case FieldType.Bytes:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.LengthDelimited);
                        output.WriteBytes(ByteString.CopyFrom(String()));
                        break;
                    case FieldType.Float:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Fixed32);
                        output.WriteFloat((float)Number());
                        break;
                    case FieldType.Double:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Fixed64);
                        output.WriteDouble(Number());
                        break;
                    case FieldType.Fixed32:
                    case FieldType.SFixed32:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Fixed32);
                        output.WriteFixed32((uint)Integer());
                        break;
                    case FieldType.Fixed64:
                    case FieldType.SFixed64:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Fixed64);
                        output.WriteFixed64((ulong)Integer());
                        break;
                    case FieldType.SInt32:
                    case FieldType.SInt64:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Varint);
                        output.WriteSInt64(Integer());
                        break;
                    case FieldType.Bool:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Varint);
                        var word = Identifier();
                        // Only lower-case true, t, false, f and the digits 1 and 0 count as bools
                        // in this stub, while protobuf's C++ text parser also takes True and
                        // False.
                        output.WriteBool(word == "true" || word == "t" || word == "1"
                            || (word == "false" || word == "f" || word == "0" ? false : throw Error($"\"{word}\" is not a bool")));
                        break;
                    case FieldType.Enum:
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Varint);
                        var value = m_Token == null ? null : field.EnumType.FindValueByName(m_Token);
                        output.WriteEnum(value != null ? Skip(value.Number) : (int)Integer());
                        break;
                    case FieldType.Group:
                        throw Error($"groups are not read ({field.Name})");
                    default: // int32, int64, uint32, uint64: negative values take ten bytes, as protobuf writes them
                        output.WriteTag(field.FieldNumber, WireFormat.WireType.Varint);
                        output.WriteUInt64((ulong)Integer());
                        break;
                }
            }

            T Skip<T>(T value)
            {
                Next();
                return value;
            }

            bool Accept(string token)
            {
                if (m_Token != token)
                {
                    return false;
                }
                Next();
                return true;
            }

            void Expect(string token)
            {
                if (!Accept(token))
                {
                    throw Error($"expected '{token}'");
                }
            }

            string Identifier()
            {
                if (m_Token == null || m_Token == "\"" || !(char.IsLetterOrDigit(m_Token[0]) || "_-+.".Contains(m_Token[0])))
                {
                    throw Error(m_Token == null ? "unexpected end of text" : $"unexpected '{m_Token}'");
                }
                return Skip(m_Token);
            }

            /// <summary>A string literal; adjacent literals join, as in C.</summary>
            byte[] String()
            {
                if (m_Token != "\"")
                {
                    throw Error("expected a string");
                }
                var bytes = new List<byte>();
                while (m_Token == "\"")
                {
                    bytes.AddRange(m_String);
                    Next();
                }
                return bytes.ToArray();
            }

            double Number()
            {
                var word = Identifier().ToLowerInvariant();
                var unsigned = word.TrimStart('-');
                if (unsigned == "inf" || unsigned == "infinity")
                {
                    return word[0] == '-' ? double.NegativeInfinity : double.PositiveInfinity;
                }
                if (word == "nan")
                {
                    return double.NaN;
                }
                return double.TryParse(word.TrimEnd('f'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                    ? number : throw Error($"\"{word}\" is not a number");
            }

            long Integer()
            {
                var word = Identifier();
                // Integers are read in decimal only: a token such as 0x1F fails both parses and
                // throws, and 010 gives ten, whereas protobuf's text format reads a 0x prefix as
                // hexadecimal and a leading zero as octal.
                if (long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number))
                {
                    return number;
                }
                return ulong.TryParse(word, NumberStyles.None, CultureInfo.InvariantCulture, out var large)
                    ? (long)large : throw Error($"\"{word}\" is not an integer");
            }

            void Next()
            {
                while (m_Position < m_Text.Length && (char.IsWhiteSpace(m_Text[m_Position]) || m_Text[m_Position] == '#'))
                {
                    if (m_Text[m_Position] == '#')
                    {
                        while (m_Position < m_Text.Length && m_Text[m_Position] != '\n')
                        {
                            m_Position++;
                        }
                    }
                    else
                    {
                        m_Position++;
                    }
                }
                if (m_Position == m_Text.Length)
                {
                    m_Token = null;
                    return;
                }
                var first = m_Text[m_Position];
                if (first == '"' || first == '\'')
                {
                    m_String = ReadString(first);
                    m_Token = "\"";
                    return;
                }
                var start = m_Position;
                while (m_Position < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Position]) || "_-+.".Contains(m_Text[m_Position])))
                {
                    m_Position++;
                }
                m_Position = System.Math.Max(m_Position, start + 1); // a punctuation mark is a token of its own
                m_Token = m_Text.Substring(start, m_Position - start);
            }

            byte[] ReadString(char quote)
            {
                var bytes = new List<byte>();
                m_Position++;
                while (true)
                {
                    var start = m_Position;
                    while (m_Position < m_Text.Length && m_Text[m_Position] != quote && m_Text[m_Position] != '\\' && m_Text[m_Position] != '\n')
                    {
                        m_Position++;
                    }
                    bytes.AddRange(Encoding.UTF8.GetBytes(m_Text.Substring(start, m_Position - start)));
                    if (m_Position == m_Text.Length || m_Text[m_Position] == '\n' || m_Position + 1 == m_Text.Length && m_Text[m_Position] == '\\')
                    {
                        throw Error("unterminated string");
                    }
                    if (m_Text[m_Position++] == quote)
                    {
                        return bytes.ToArray();
                    }
                    var escaped = m_Text[m_Position++];
                    var digits = escaped == 'x' ? "0123456789abcdefABCDEF" : "01234567";
                    if (escaped == 'x' || digits.Contains(escaped))
                    {
                        start = escaped == 'x' ? m_Position : m_Position - 1;
                        while (m_Position < m_Text.Length && m_Position - start < (escaped == 'x' ? 2 : 3) && digits.Contains(m_Text[m_Position]))
                        {
                            m_Position++;
                        }
                        bytes.Add((byte)System.Convert.ToInt32(m_Text.Substring(start, m_Position - start), escaped == 'x' ? 16 : 8));
                    }
                    else
                    {
                        var index = "abfnrtv".IndexOf(escaped);
                        bytes.Add(index >= 0 ? (byte)"\a\b\f\n\r\t\v"[index] : (byte)escaped);
                    }
                }
            }

            InvalidDataException Error(string message)
            {
                var line = 1 + m_Text.Take(System.Math.Min(m_Position, m_Text.Length)).Count(c => c == '\n');
                return new InvalidDataException($"Text format, line {line}: {message}");
            }
        }
    }
}
