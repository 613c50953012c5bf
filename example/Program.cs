using System;
using System.Globalization;
using Crosstales.DJ.Model;
using Crosstales.DJ.Set;

namespace Example
{
   /// <summary>
   /// Does Unity's part for a FolderSet: creates it as a scene would, calls its lifecycle methods
   /// in Unity's order and prints its records and totals.
   /// </summary>
   public static class Program
   {
      /// <summary>Loads the folder given as the argument and prints its records.</summary>
      /// <param name="args">The folder.</param>
      /// <returns>0, or 2 without a folder.</returns>
      public static int Main(string[] args)
      {
         if (args.Length != 1)
         {
            Console.Error.WriteLine("Usage: dotnet run --project example -- <folder>");
            return 2;
         }

         FolderSet set = new FolderSet();
         set.Path = args[0];
         set.OnErrorProvider += info => Console.WriteLine("Error: " + info);
         set.OnRecordsChange += () => Console.WriteLine("Records changed: " + set.Records.Count + " records");

         set.Start();
         set.Load();
         set.Update();

         foreach (Record record in set.GetRecords())
         {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} | {1} | {2} | {3} | {4} | {5} | {6:0.00} s | {7} | {8} bytes",
               record.Name, record.Artist, record.Title, record.Album, record.Genre, record.Year, record.Duration, record.Format, record.FileSize));
         }

         Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Total: {0} records, {1:0.00} s, {2} bytes", set.CountRecords(), set.TotalPlaytime, set.TotalSize));
         return 0;
      }
   }
}
