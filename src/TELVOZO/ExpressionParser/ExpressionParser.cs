/*
 * Parses an infix arithmetic string into a tree of IValue nodes wrapped in an Expression whose
 * Value re-evaluates the tree on each read. The parser is recursive descent: EvaluateExpression
 * calls ParseSum, which calls ParseProduct, then ParseUnary, ParsePower and ParseAtom, each layer
 * binding tighter than the one above. All layers share one cursor, m_Pos, over m_Text, and Peek
 * skips whitespace before every decision. Every parameter name met along the way is registered
 * once in the Expression being built.
 */
using System;
using System.Collections.Generic;

namespace TELVOZO.ExpressionParser
{
    public delegate double   ExpressionDelegate( params double[] aParams );
    public delegate double[] MultiResultDelegate( params double[] aParams );

    public interface IValue { double Value { get; } }

    /// <summary>
    /// A parsed expression. Parameters holds every name in the text that is not a constant or a
    /// function; Value evaluates the tree anew with the parameters' current values.
    /// </summary>
    public class Expression : IValue
    {
        /// <summary>
        /// Keyed by exact name, so "a" and "A" are separate parameters, while a name repeated in
        /// the text maps to one shared Parameter object.
        /// </summary>
        public Dictionary<string, Parameter> Parameters = new Dictionary<string, Parameter>();
        public IValue ExpressionTree;

        public double Value
        {
            get { return ExpressionTree.Value; }
        }
        public override string ToString()
        {
            return ExpressionTree.ToString();
        }
    }

    /// <summary>
    /// Reads + - * / with the usual precedence, ^, unary minus, parentheses, numbers, names, the
    /// constants PI and e and the functions in m_Functions. A text that is not well formed throws.
    /// </summary>
    public class ExpressionParser
    {
        /// <summary>
        /// The keys are case-sensitive and match the lowercase prefixes UIFunction.MakeExpression
        /// writes. Each lambda reads only the first element of its argument array.
        /// </summary>
        private static readonly Dictionary<string, Func<double[], double>> m_Functions = new Dictionary<string, Func<double[], double>>
        {
            { "sin", p => Math.Sin(p[0]) },
            { "cos", p => Math.Cos(p[0]) },
            { "sqrt", p => Math.Sqrt(p[0]) },
            { "ln", p => Math.Log(p[0]) },
            { "abs", p => Math.Abs(p[0]) },
            { "floor", p => Math.Floor(p[0]) },
        };
        /// <summary>
        /// Parse state shared by all methods of one parse, so one parser instance cannot run two
        /// parses at once; EvaluateExpression resets it, so sequential reuse works.
        /// </summary>
        private string m_Text;
        private int m_Pos;
        private Expression m_Expression;

        public Expression EvaluateExpression(string aExpression)
        {
            m_Text = aExpression;
            m_Pos = 0;
            m_Expression = new Expression();
            // The whole input must be one sum, and any text left after it throws: "2 3" parses 2,
            // then Peek sees '3'.
            m_Expression.ExpressionTree = ParseSum();
            if (Peek() != '\0')
                throw new FormatException("Unexpected '" + Peek() + "' at " + m_Pos + " in: " + aExpression);
            return m_Expression;
        }

        private char Peek()
        {
            // Advancing m_Pos here means every caller that then does m_Pos++ steps past the peeked
            // character itself, not past the whitespace.
            while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
                m_Pos++;
            // '\0' marks end of input for all callers.
            return m_Pos < m_Text.Length ? m_Text[m_Pos] : '\0';
        }

        private void Expect(char aChar)
        {
            if (Peek() != aChar)
                throw new FormatException("Expected '" + aChar + "' at " + m_Pos + " in: " + m_Text);
            m_Pos++;
        }

        // a - b is a sum with a negated term
        private IValue ParseSum()
        {
            // Terms are gathered flat, so "1-2+3" becomes one OperationSum over [1,
            // OperationNegate(2), 3]. A single term is returned unwrapped.
            var terms = new List<IValue> { ParseProduct() };
            for (char c = Peek(); c == '+' || c == '-'; c = Peek())
            {
                m_Pos++;
                IValue term = ParseProduct();
                terms.Add(c == '-' ? new OperationNegate(term) : term);
            }
            return terms.Count == 1 ? terms[0] : new OperationSum(terms.ToArray());
        }

        // a / b is a product with a reciprocal
        private IValue ParseProduct()
        {
            // Likewise "8/2*2" becomes one OperationProduct over [8, OperationReciprocal(2), 2].
            var factors = new List<IValue> { ParseUnary() };
            for (char c = Peek(); c == '*' || c == '/'; c = Peek())
            {
                m_Pos++;
                IValue factor = ParseUnary();
                factors.Add(c == '/' ? new OperationReciprocal(factor) : factor);
            }
            return factors.Count == 1 ? factors[0] : new OperationProduct(factors.ToArray());
        }

        private IValue ParseUnary()
        {
            if (Peek() != '-')
                return ParsePower();
            m_Pos++;
            // Recursing lets minus signs stack: "--x" nests OperationNegate twice. Because the
            // operand is parsed by ParsePower, "-2^2" is OperationNegate(OperationPower(2, 2)).
            return new OperationNegate(ParseUnary());
        }

        // ^ binds tighter than unary minus on its left and groups to the right: 2^3^2 is 2^(3^2)
        private IValue ParsePower()
        {
            IValue value = ParseAtom();
            if (Peek() != '^')
                return value;
            m_Pos++;
            // The exponent goes through ParseUnary, so "2^-1" is accepted and a further ^ inside
            // it nests to the right.
            return new OperationPower(value, ParseUnary());
        }

        private IValue ParseAtom()
        {
            char c = Peek();
            int start = m_Pos;
            if (c == '(')
            {
                m_Pos++;
                IValue group = ParseSum();
                Expect(')');
                return group;
            }
            if (char.IsDigit(c) || c == '.')
            {
                // A run of digits and dots is cut out whole; a malformed run such as "1.2.3" makes
                // double.Parse throw a FormatException.
                while (m_Pos < m_Text.Length && (char.IsDigit(m_Text[m_Pos]) || m_Text[m_Pos] == '.'))
                    m_Pos++;
                // The invariant culture makes '.' the decimal separator whatever the machine's
                // locale.
                return new Number(double.Parse(m_Text.Substring(start, m_Pos - start), System.Globalization.CultureInfo.InvariantCulture));
            }
            if (!char.IsLetter(c) && c != '_')
                throw new FormatException("Expected a value at " + m_Pos + " in: " + m_Text);
            while (m_Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Pos]) || m_Text[m_Pos] == '_'))
                m_Pos++;
            string name = m_Text.Substring(start, m_Pos - start);
            // A name followed by '(' is always a call. Its argument is parsed by ParseAtom, which
            // here always starts with '(', so the argument is exactly one parenthesised group.
            // This check also runs before the constants, so "e(" throws as an unknown function.
            if (Peek() == '(')
            {
                Func<double[], double> function;
                if (!m_Functions.TryGetValue(name, out function))
                    throw new FormatException("Unknown function " + name + " in: " + m_Text);
                return new CustomFunction(name, function, ParseAtom());
            }
            // PI and e become fixed Number nodes, so they never appear in Parameters.
            if (name == "PI")
                return new Number(Math.PI);
            if (name == "e")
                return new Number(Math.E);
            Parameter parameter;
            if (!m_Expression.Parameters.TryGetValue(name, out parameter))
            {
                parameter = new Parameter(name);
                m_Expression.Parameters.Add(name, parameter);
            }
            return parameter;
        }
    }
}
