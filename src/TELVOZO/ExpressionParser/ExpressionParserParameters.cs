/*
 * Defines the value nodes of a parsed expression tree; each node implements IValue and computes
 * Value on demand from its children's values. Numbers and named Parameters are leaves whose values
 * can be overwritten. Setting a Parameter and then reading the root therefore re-evaluates the
 * whole tree with the new input. Negation and reciprocal are separate nodes, so a - b can be held
 * as a sum with a negated term. ToString produces a fully parenthesized form.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace TELVOZO.ExpressionParser
{
    #region values
    /// <summary>
    /// A number value. The base value type for all other values
    /// </summary>
    public class Number : IValue
    {
        private double m_Value;
        public Number(double aValue)
        {
            m_Value = aValue;
        }
        public double Value
        {
            get { return m_Value; }
            // The setter lets Parameter inputs change between evaluations without rebuilding the
            // tree.
            set { m_Value = value; }
        }
        public override string ToString()
        {
            return m_Value.ToString();
        }
    }
    /// <summary>
    /// Sums multiple values: ValueA + ValueB + ValueC
    /// </summary>
    public class OperationSum : IValue
    {
        private IValue[] m_Values;
        public OperationSum(params IValue[] aValues)
        {
            // unroll all previous OperationSums
            var tmp = new List<IValue>(aValues.Length);
            // Nested sums were already flattened when built, so the result has no OperationSum
            // children: Sum(Sum(a, b), c) stores [a, b, c].
            foreach (var v in aValues)
            {
                var sum = v as OperationSum;
                if (sum == null)
                    tmp.Add(v);
                else
                    tmp.AddRange(sum.m_Values);
            }
            m_Values = tmp.ToArray();
        }

        public double Value
        {
            // Recomputed on every read; an empty sum gives 0.
            get { return m_Values.Select(v => v.Value).Sum(); }
        }
        public override string ToString()
        {
            return "( " + string.Join(" + ", m_Values.Select(v => v.ToString()).ToArray()) + " )";
        }
    }
    /// <summary>
    /// Multiplies multiple values: ValueA * ValueB * ValueC
    /// </summary>
    public class OperationProduct : IValue
    {
        private IValue[] m_Values;

        public OperationProduct(params IValue[] aValues)
        {
            // Unlike OperationSum, nested products are kept as given and not flattened.
            m_Values = aValues;
        }

        public double Value
        {
            // Aggregate without a seed throws InvalidOperationException on an empty list. Factors
            // 2, 3 and 4 give 24.
            get { return m_Values.Select(v => v.Value).Aggregate((v1, v2) => v1 * v2); }
        }
        public override string ToString()
        {
            return "( " + string.Join(" * ", m_Values.Select(v => v.ToString()).ToArray()) + " )";
        }
    }
    /// <summary>
    /// Exponentiation: ValueA ^ ValueB
    /// </summary>
    public class OperationPower : IValue
    {
        private IValue m_Value;
        private IValue m_Power;
        public OperationPower(IValue aValue, IValue aPower)
        {
            m_Value = aValue;
            m_Power = aPower;
        }
        public double Value
        {
            // Math.Pow rules apply: a negative base with a fractional power, such as (-8)^(1/3),
            // gives NaN.
            get { return System.Math.Pow(m_Value.Value, m_Power.Value); }
        }
        public override string ToString()
        {
            return "( " + m_Value + "^" + m_Power + " )";
        }
    }
    /// <summary>
    /// OperationNegate. used for '-ValueA'
    /// </summary>
    public class OperationNegate : IValue
    {
        private IValue m_Value;
        public OperationNegate(IValue aValue)
        {
            m_Value = aValue;
        }

        public double Value
        {
            get { return -m_Value.Value; }
        }
        public override string ToString()
        {
            return "( -" + m_Value + " )";
        }
    }
    /// <summary>
    /// Operation Reciprocal. Used for '/ValueA'
    /// </summary>
    public class OperationReciprocal : IValue
    {
        private IValue m_Value;
        public OperationReciprocal(IValue aValue)
        {
            m_Value = aValue;
        }
        public double Value
        {
            // Uses double division, so a zero operand gives infinity rather than an exception.
            get { return 1.0 / m_Value.Value; }
        }
        public override string ToString()
        {
            return "( 1/" + m_Value + " )";
        }
    }
    /// <summary>
    /// Multi Parameter list used to check for {ValueA, ValueB, ValueC, ..} or function parameter lists:
    /// Sample(ValueA, ValueB, ValueC, ...)
    /// </summary>
    public class MultiParameterList : IValue
    {
        private IValue[] m_Values;
        public MultiParameterList(params IValue[] aValues)
        {
            m_Values = aValues;
        }
        public IValue[] Parameters
        {
            get { return m_Values; }
        }
        public double Value
        {
            // Select is lazy, so FirstOrDefault evaluates only the first element; an empty list
            // gives 0.
            get { return m_Values.Select(v => v.Value).FirstOrDefault(); }
        }
        public override string ToString()
        {
            return string.Join(", ", m_Values.Select(v => v.ToString()).ToArray());
        }
    }
    /// <summary>
    /// Custom function class.
    /// Sample: Custom(ValueA, ValueB)
    /// </summary>
    public class CustomFunction : IValue
    {
        private IValue[] m_Params;
        private Func<double[], double> m_Delegate;
        private string m_Name;

        public CustomFunction(string aName, Func<double[], double> aDelegate, params IValue[] aValues)
        {
            m_Delegate = aDelegate;
            m_Params = aValues;
            m_Name = aName;
        }

        public double Value
        {
            get
            {
                // A null parameter array passes null to the delegate. Otherwise each parameter is
                // evaluated in order into a new array.
                if (m_Params == null)
                    return m_Delegate(null);
                else
                    return m_Delegate(m_Params.Select(p => p.Value).ToArray());
            }
        }
        public override string ToString()
        {
            if (m_Params == null)
                return m_Name;
            else
                return m_Name + "( " + string.Join(", ", m_Params.Select(v => v.ToString()).ToArray()) + " )";
        }
    }
    /// <summary>
    /// Your custom parameter. Based on Number so all operations are available.
    /// </summary>
    public class Parameter : Number
    {
        /// <summary>
        /// Starts at 0 until a caller sets Value, as EquationEval does for t and a–d before each
        /// read.
        /// </summary>
        public Parameter(string aName) : base(0)
        {
            Name = aName;
        }
        public string Name {
            get;
            private set;
        }
        public override string ToString()
        {
            // Shows the name with the current value, for example t[2.5].
            return Name + "[" + base.ToString() + "]";
        }
    }
    #endregion values
}
