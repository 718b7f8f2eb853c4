/*
 * Carries its own text in ShapeMessage, which ToString places before the standard exception text.
 */
using System;

namespace ShapeLib.Exception
{
    public class ShapeException : System.Exception
    {
        public string ShapeMessage { get; set; }

        public override string ToString()
        {
            return this.ShapeMessage + "\r\n" + base.ToString();
        }
    }
}
