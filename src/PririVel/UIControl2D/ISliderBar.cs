using System;

namespace PririVel.UIControl2D
{
    /// <summary>
    /// A slider that holds a value between a minimum and a maximum.
    /// </summary>
    public interface ISliderBar
    {
        float Minimum { get; set; }
        float Maximum { get; set; }
        float Value { get; set; }
        event EventHandler ValueChanged;
    }

    /// <summary>
    /// Turns a slider's value into the text shown for it.
    /// </summary>
    public delegate string ViewValueTransform(float value);
}
