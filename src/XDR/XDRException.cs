using System;

namespace XDR
{
   /// <summary>Thrown by Load when the stream does not hold the message asked for.</summary>
   public class XDRException : Exception
   {
      public XDRException(string message) : base(message)
      {
      }
   }
}
