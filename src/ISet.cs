using System.Collections.Generic;
using Crosstales.DJ.Model;

namespace Crosstales.DJ.Set
{
   /// <summary>Called whenever the filter has changed.</summary>
   public delegate void FilterChange();

   /// <summary>Called whenever the records have changed.</summary>
   public delegate void RecordsChange();

   /// <summary>Called whenever something went wrong.</summary>
   /// <param name="info">What went wrong.</param>
   public delegate void ErrorProvider(string info);

   /// <summary>Interface for all sets.</summary>
   public interface ISet
   {
      #region Properties

      /// <summary>Gets the records from the set.</summary>
      /// <value>The records from the set.</value>
      List<Record> Records { get; }

      /// <summary>Indicates if the set is ready.</summary>
      /// <returns>True if the set is ready.</returns>
      bool isReady { get; }

      /// <summary>Gets the total playtime for all records from the set (read-only).</summary>
      /// <value>The total playtime for all records from the set.</value>
      double TotalPlaytime { get; }

      /// <summary>Gets the total size for all records from the set (read-only).</summary>
      /// <value>The total size for all records from the set.</value>
      long TotalSize { get; }

      #endregion


      #region Events

      /// <summary>An event triggered whenever the filters will be changed.</summary>
      event FilterChange OnFilterChange;

      /// <summary>An event triggered whenever the records will be changed.</summary>
      event RecordsChange OnRecordsChange;

      /// <summary>An event triggered whenever something went wrong.</summary>
      event ErrorProvider OnErrorProvider;

      #endregion


      #region Methods

      /// <summary>Loads the set.</summary>
      void Load();

      /// <summary>Gets the records with an optional filter.</summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records from the set.</returns>
      List<Record> GetRecords(bool random = false, RecordFilter filter = null);

      /// <summary>Counts the records with an optional filter.</summary>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>The number of records.</returns>
      int CountRecords(RecordFilter filter = null);

      /// <summary>Counts the total playtime with an optional filter.</summary>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>The total playtime in seconds.</returns>
      double PlaytimeRecords(RecordFilter filter = null);

      /// <summary>Counts the total size with an optional filter.</summary>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>The total size in bytes.</returns>
      long SizeRecords(RecordFilter filter = null);

      /// <summary>Gets the records by file path.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by file path.</returns>
      List<Record> RecordsByFilePath(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by name.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by name.</returns>
      List<Record> RecordsByName(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by title.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by title.</returns>
      List<Record> RecordsByTitle(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by artist.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by artist.</returns>
      List<Record> RecordsByArtist(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by album.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by album.</returns>
      List<Record> RecordsByAlbum(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by genre.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by genre.</returns>
      List<Record> RecordsByGenre(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by year.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by year.</returns>
      List<Record> RecordsByYear(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by duration.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by duration.</returns>
      List<Record> RecordsByDuration(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by file size.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by file size.</returns>
      List<Record> RecordsByFileSize(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets the records by format.</summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>All records ordered by format.</returns>
      List<Record> RecordsByFormat(bool desc = false, RecordFilter filter = null);

      /// <summary>Gets a record by index with an optional filter.</summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="index">(Optional) Index of the record</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>The record if at least one exists, otherwise null.</returns>
      Record RecordByIndex(bool random = false, int index = -1, RecordFilter filter = null);

      /// <summary>Gets the next record with an optional filter.</summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>The next record if at least one exists, otherwise null.</returns>
      Record Next(bool random = false, RecordFilter filter = null);

      /// <summary>Gets the previous record with an optional filter.</summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set (default: null).</param>
      /// <returns>The previous record if at least one exists, otherwise null.</returns>
      Record Previous(bool random = false, RecordFilter filter = null);

      /// <summary>Randomizes the order of the records.</summary>
      /// <param name="resetIndex">(Optional) Reset the random index (default: true)</param>
      void RandomizeRecords(bool resetIndex = true);

      #endregion
   }
}
