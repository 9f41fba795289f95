/*
 * Evaluates texts with ExpressionParser and checks operator precedence, the grouping of - and /,
 * unary minus, named functions and constants, parameters made from unknown names, and that
 * malformed texts throw.
 */
using System;
using TELVOZO.ExpressionParser;
using Xunit;

public class ExpressionParserTests
{
    /// <summary>
    /// Each call builds a fresh parser and reads the Value of the Expression it returns.
    /// </summary>
    static double Evaluate(string text) => new ExpressionParser().EvaluateExpression(text).Value;

    [Fact]
    public void PrecedenceAndOrder()
    {
        Assert.Equal(7, Evaluate("1+2*3"));
        Assert.Equal(9, Evaluate("(1+2)*3"));
        // 1-2-3 is -4 and 8/4/2 is 1, so - and / group from the left; 2*3^2 is 18, so ^ binds
        // tighter than *.
        Assert.Equal(-4, Evaluate("1-2-3"));
        Assert.Equal(1, Evaluate("8/4/2"));
        Assert.Equal(18, Evaluate("2*3^2"));
    }

    [Fact]
    public void UnaryMinus()
    {
        Assert.Equal(-6, Evaluate("(2*-3)"));
        Assert.Equal(-2, Evaluate("(1+-3)"));
    }

    [Fact]
    public void FunctionsAndConstants()
    {
        // The last argument compares to 12 decimal places, since sin and cos of PI are not exact
        // in double precision.
        Assert.Equal(1, Evaluate("sin((PI/2))"), 12);
        Assert.Equal(-1, Evaluate("cos(PI)"), 12);
        Assert.Equal(1, Evaluate("ln(e)"), 12);
        Assert.Equal(3, Evaluate("sqrt(9)+abs(-1)-floor(1.5)"));
    }

    [Fact]
    public void ParametersAreSetThroughParametersAndStartAtZero()
    {
        Expression expression = new ExpressionParser().EvaluateExpression("sin((1*t))*0+t*2+other");
        // Keys follow the order in which names first appear in the text; with both at zero the
        // value is 0, and with t = 3 and other = 1 it is sin(3)*0 + 6 + 1 = 7.
        Assert.Equal(new[] { "t", "other" }, expression.Parameters.Keys);
        Assert.Equal(0, expression.Value);
        expression.Parameters["t"].Value = 3;
        expression.Parameters["other"].Value = 1;
        Assert.Equal(7, expression.Value);
    }

    [Fact]
    public void MalformedTextsThrow()
    {
        foreach (string text in new[] { "(2*)", "(2", "2)", "", "2 3", "nofunction(2)" })
            Assert.ThrowsAny<Exception>(() => new ExpressionParser().EvaluateExpression(text));
    }
}
