using System;

namespace WebMailer.Utilities
{
  /// <summary>
  /// Represents a string that is an internal representation of an expandable path.
  /// </summary>
  internal class ExpandString
  {
    #region フィールド
    /// <summary>
    /// Kept unexpanded; expansion happens on each read.
    /// </summary>
    private string value;
    #endregion

    #region プロパティ

    /// <summary>
    /// Gets the value as a path that environment variables expanded.
    /// </summary>
    internal string ExpandValue
    {
      // Expanded on every access, so later changes to environment variables are picked up.
      get { return Environment.ExpandEnvironmentVariables(value); }
    }

    #endregion

    #region コンストラクタ

    /// <summary>
    /// Initializes a new instance of the ExpandString class with a given value.
    /// </summary>
    /// <param name="value">the string of a path that contains environment variables.</param>
    internal ExpandString(string value)
    {
      this.value = value;
    }

    #endregion

    #region オーバーライドメソッド

    /// <summary>
    /// Returns a string representing the value of the current ExpandString object.
    /// </summary>
    /// <returns>a string representing the value.</returns>
    public override string ToString()
    {
      return value.ToString();
    }

    /// <summary>
    /// Returns whether the current ExpandString object is equal to a given argument.
    /// </summary>
    /// <param name="obj">an another argument.</param>
    /// <returns>true if equal; false otherwise.</returns>
    public override bool Equals(object obj)
    {
      // Equal to a string or an ExpandString holding the same unexpanded text.
      return value == ((obj is ExpandString) ? obj.ToString() : obj as string);
    }

    /// <summary>
    /// The hash code for identifying a ExpandString object.
    /// </summary>
    /// <returns>a hash code.</returns>
    public override int GetHashCode()
    {
      return value.GetHashCode();
    }

    #endregion
  }
}
