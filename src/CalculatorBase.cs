/*
 * Holds one arithmetic step per class. Each class stores its operand once, at construction, and
 * applies it with Calculate or takes it back with ReverseCalculate. A step is undone by passing
 * its result to ReverseCalculate on the same instance.
 */
using System;

/// <summary>
/// 计算操作抽象类 里面封装了 加减乘除幂
/// </summary>
public abstract class CalculatorBase
{
    /// <summary>
    /// Each subclass pairs ReverseCalculate with the opposite of Calculate, so Plus 3 turns 5 into
    /// 8 and reversing 8 gives 5.
    /// </summary>
    public abstract double Calculate(double value);
    public abstract double ReverseCalculate(double value);
}

public class PlusCalculator : CalculatorBase
{
    public PlusCalculator(double number)
    {
        _calculatorNumber = number;
    }
    public override double Calculate(double value)
    {
        return value + _calculatorNumber;
    }
    public override double ReverseCalculate(double value)
    {
        return value - _calculatorNumber;
    }

    //方法参数
    private readonly double _calculatorNumber;
}

public class SubtractCalculator : CalculatorBase
{
    public SubtractCalculator(double number)
    {
        _calculatorNumber = number;
    }
    public override double Calculate(double value)
    {
        return value - _calculatorNumber;
    }
    public override double ReverseCalculate(double value)
    {
        return value + _calculatorNumber;
    }

    //方法参数
    private readonly double _calculatorNumber;
}

public class MultiplyCalculator : CalculatorBase
{
    public MultiplyCalculator(double number)
    {
        _calculatorNumber = number;
    }
    public override double Calculate(double value)
    {
        return value * _calculatorNumber;
    }
    public override double ReverseCalculate(double value)
    {
        // With an operand of 0, Calculate gives 0 and reversing gives NaN, because 0 / 0 is NaN
        // for doubles.
        return value / _calculatorNumber;
    }

    //方法参数
    private readonly double _calculatorNumber;
}

public class DivideCalculator : CalculatorBase
{
    public DivideCalculator(double number)
    {
        _calculatorNumber = number;
    }
    public override double Calculate(double value)
    {
        return value / _calculatorNumber;
    }
    public override double ReverseCalculate(double value)
    {
        return value * _calculatorNumber;
    }

    //方法参数
    private readonly double _calculatorNumber;
}

public class PowCalculator : CalculatorBase
{
    public PowCalculator(double number)
    {
        _calculatorNumber = number;
    }
    public override double Calculate(double value)
    {
        return Math.Pow(value, _calculatorNumber);
    }
    public override double ReverseCalculate(double value)
    {
        // Takes the 1/n root, so Pow(2, 3) is 8 and reversing gives about 2 after rounding.
        // Pow(-2, 2) is 4 and reverses to 2, and a negative value with a fractional exponent gives
        // NaN.
        return Math.Pow(value, 1.0d / _calculatorNumber);
    }

    //方法参数
    private readonly double _calculatorNumber;
}
