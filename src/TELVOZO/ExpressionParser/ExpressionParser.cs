using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.Serialization;

namespace TELVOZO.ExpressionParser
{
    /// <summary>
    /// Evaluates an expression for any number of double arguments.
    /// </summary>
    public delegate double   ExpressionDelegate( params double[] aParams );
    /// <summary>
    /// Like ExpressionDelegate but returns several results.
    /// </summary>
    public delegate double[] MultiResultDelegate( params double[] aParams );

    public interface IValue { double Value { get; } }
}
