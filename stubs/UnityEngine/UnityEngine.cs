// A stand-in for the Unity engine, which is not rebuilt here: only the few members that the set
// calls, so that its code builds and runs outside Unity.
using System;

namespace UnityEngine
{
   /// <summary>Stand-in for Unity's component base class: empty.</summary>
   public class MonoBehaviour
   {
   }

   /// <summary>Stand-in for Unity's attribute that runs a component in edit mode as well.</summary>
   [AttributeUsage(AttributeTargets.Class)]
   public sealed class ExecuteInEditModeAttribute : Attribute
   {
   }

   /// <summary>Stand-in for Unity's attribute that shows a tooltip for a field in the inspector.</summary>
   [AttributeUsage(AttributeTargets.Field)]
   public class TooltipAttribute : Attribute
   {
      /// <summary>The tooltip text.</summary>
      public readonly string tooltip;

      /// <summary>Creates the attribute with its text.</summary>
      /// <param name="tooltip">The tooltip text.</param>
      public TooltipAttribute(string tooltip)
      {
         this.tooltip = tooltip;
      }
   }

   /// <summary>Stand-in for Unity's log: writes to the console.</summary>
   public static class Debug
   {
      /// <summary>Writes the message to the console.</summary>
      /// <param name="message">The message.</param>
      public static void Log(object message)
      {
         Console.WriteLine(message);
      }
   }

   /// <summary>Stand-in for Unity's random numbers, drawn from System.Random.</summary>
   public static class Random
   {
      private static readonly System.Random random = new System.Random();

      /// <summary>Returns a random int from min to max-1.</summary>
      /// <param name="min">The lowest value (inclusive).</param>
      /// <param name="max">The upper bound (exclusive).</param>
      /// <returns>A random int from min to max-1.</returns>
      public static int Range(int min, int max)
      {
         return random.Next(min, max);
      }
   }
}
