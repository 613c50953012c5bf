using System;
using System.Collections.Generic;

namespace Crosstales.Common.Util
{
   /// <summary>Extension methods for strings and lists.</summary>
   public static class ExtensionMethods
   {
      #region Variables

      private static readonly Random random = new Random();

      #endregion


      #region Public methods

      /// <summary>
      /// Checks if the string contains any of the search terms, ignoring case. No search terms
      /// match every string, so that an empty filter field lets every record pass.
      /// </summary>
      /// <param name="str">The string to search in.</param>
      /// <param name="searchTerms">The search terms, split at spaces.</param>
      /// <returns>True if searchTerms is null or empty or the string contains any of its terms.</returns>
      public static bool CTContainsAny(this string str, string searchTerms)
      {
         if (string.IsNullOrEmpty(searchTerms))
            return true;

         foreach (string term in searchTerms.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
         {
            if (str.Contains(term, StringComparison.OrdinalIgnoreCase))
               return true;
         }

         return false;
      }

      /// <summary>Shuffles the list in place (Fisher-Yates).</summary>
      /// <param name="list">The list to shuffle.</param>
      public static void CTShuffle<T>(this IList<T> list)
      {
         for (int ii = list.Count - 1; ii > 0; ii--)
         {
            int jj = random.Next(ii + 1);
            T tmp = list[ii];
            list[ii] = list[jj];
            list[jj] = tmp;
         }
      }

      #endregion
   }
}
