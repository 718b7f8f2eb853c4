using ShapeLib;

/// <summary>
/// Field data type
/// </summary>
public enum AttributeType
{
    /// <summary>
    /// Character
    /// </summary>
    [CharLabeledEnum('C')]
    CHAR,
    /// <summary>
    /// Date
    /// </summary>
    [CharLabeledEnum('D')]
    DATE,
    /// <summary>
    /// Floating point number
    /// </summary>
    [CharLabeledEnum('F')]
    FLOAT,
    /// <summary>
    /// Number
    /// </summary>
    [CharLabeledEnum('N')]
    NUMBER,
    /// <summary>
    /// Logical value
    /// </summary>
    [CharLabeledEnum('L')]
    LOGICAL,
    /// <summary>
    /// Memo
    /// </summary>
    [CharLabeledEnum('M')]
    MEMO,
}
