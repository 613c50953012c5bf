using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Crosstales.Common.Util;
using Crosstales.DJ.Util;
using Crosstales.DJ.Model;

namespace Crosstales.DJ.Set
{
   /// <summary>Abstract base class for sets.</summary>
   [ExecuteInEditMode]
   public abstract class BaseSet : MonoBehaviour, ISet
   {
      #region Variables

      [Tooltip("Global RecordFilter (active if no explicit filter is given).")]
      public RecordFilter Filter;

      /// <summary>
      /// -1 means that no record has been selected yet in plain order. Next then starts at 0.
      /// </summary>
      private int recordIndex = -1;
      /// <summary>
      /// -1 means that no record has been selected yet in shuffled order.
      /// </summary>
      private int randomRecordIndex = -1;
      /// <summary>
      /// True means the plain filter caches have already been cleared since the last filtered call,
      /// so an unfiltered call need not clear them again.
      /// </summary>
      private bool cleared = true;
      private bool clearedRandom = true;

      /// <summary>
      /// A shuffled copy of Records, rebuilt in onRecordsChange. It is the source for all
      /// random-order access.
      /// </summary>
      protected List<Record> randomRecords = new List<Record>();
      protected List<Record> records = new List<Record>();

      /// <summary>
      /// A copy of the filter behind lastFilteredRecords. When this is null, the next filtered call
      /// always re-queries.
      /// </summary>
      private RecordFilter lastRecordFilter;
      private RecordFilter lastRandomRecordFilter;

      private List<Record> lastFilteredRecords;
      private List<Record> lastFilteredRandomRecords;

      /// <summary>
      /// The filter keys for the sort caches below. A null key with a non-empty list means the list
      /// holds the unfiltered sort.
      /// </summary>
      private RecordFilter recordsByFilePathFilterDesc;
      private RecordFilter recordsByFilePathFilterAsc;

      private RecordFilter recordsByNameFilterDesc;
      private RecordFilter recordsByNameFilterAsc;

      private RecordFilter recordsByTitleFilterDesc;
      private RecordFilter recordsByTitleFilterAsc;

      private RecordFilter recordsByArtistFilterDesc;
      private RecordFilter recordsByArtistFilterAsc;

      private RecordFilter recordsByAlbumFilterDesc;
      private RecordFilter recordsByAlbumFilterAsc;

      private RecordFilter recordsByGenreFilterDesc;
      private RecordFilter recordsByGenreFilterAsc;

      private RecordFilter recordsByYearFilterDesc;
      private RecordFilter recordsByYearFilterAsc;

      private RecordFilter recordsByDurationFilterDesc;
      private RecordFilter recordsByDurationFilterAsc;

      private RecordFilter recordsByFileSizeFilterDesc;
      private RecordFilter recordsByFileSizeFilterAsc;

      private RecordFilter recordsByFormatFilterDesc;
      private RecordFilter recordsByFormatFilterAsc;

      private List<Record> recordsByFilePathDesc = new List<Record>();
      private List<Record> recordsByFilePathAsc = new List<Record>();

      private List<Record> recordsByNameDesc = new List<Record>();
      private List<Record> recordsByNameAsc = new List<Record>();

      private List<Record> recordsByTitleDesc = new List<Record>();
      private List<Record> recordsByTitleAsc = new List<Record>();

      private List<Record> recordsByArtistDesc = new List<Record>();
      private List<Record> recordsByArtistAsc = new List<Record>();

      private List<Record> recordsByAlbumDesc = new List<Record>();
      private List<Record> recordsByAlbumAsc = new List<Record>();

      private List<Record> recordsByGenreDesc = new List<Record>();
      private List<Record> recordsByGenreAsc = new List<Record>();

      private List<Record> recordsByYearDesc = new List<Record>();
      private List<Record> recordsByYearAsc = new List<Record>();

      private List<Record> recordsByDurationDesc = new List<Record>();
      private List<Record> recordsByDurationAsc = new List<Record>();

      private List<Record> recordsByFileSizeDesc = new List<Record>();
      private List<Record> recordsByFileSizeAsc = new List<Record>();

      private List<Record> recordsByFormatDesc = new List<Record>();
      private List<Record> recordsByFormatAsc = new List<Record>();

      /// <summary>
      /// The last seen copy of Filter, used by Update to detect changes.
      /// </summary>
      private RecordFilter currentFilter;

      private FilterChange _filterChange = null;
      private RecordsChange _recordsChange = null;
      private ErrorProvider _errorProvider = null;

      #endregion


      #region Properties

      /// <summary>
      /// Gets the records from the set.
      /// </summary>
      /// <value>The records from the set.</value>
      public abstract List<Record> Records { get; }

      /// <summary>Indicates if the set is ready.</summary>
      /// <returns>True if the set is ready.</returns>
      public abstract bool isReady { get; }

      #endregion


      #region Abstract methods

      /// <summary>Loads the set.</summary>
      public abstract void Load();

      #endregion


      #region Events

      /// <summary>An event triggered whenever the filters will be changed.</summary>
      public event FilterChange OnFilterChange
      {
         add { _filterChange += value; }
         remove { _filterChange -= value; }
      }

      /// <summary>An event triggered whenever the records will be changed.</summary>
      public event RecordsChange OnRecordsChange
      {
         add { _recordsChange += value; }
         remove { _recordsChange -= value; }
      }

      /// <summary>An event triggered whenever the something went wrong in DJ.</summary>
      public event ErrorProvider OnErrorProvider
      {
         add { _errorProvider += value; }
         remove { _errorProvider -= value; }
      }

      #endregion


      #region Public methods

      /// <summary>
      /// Holds a copy rather than a reference, so that Update can detect edits made to Filter.
      /// </summary>
      public void Start()
      {
         if (Filter != null)
         {
            currentFilter = new RecordFilter(Filter);
         }
      }

      /// <summary>
      /// Runs every frame, and in edit mode as well because of ExecuteInEditMode. onFilterChange is
      /// raised once when Filter is removed, and once per change when Filter is set or its contents
      /// differ from the last copy.
      /// </summary>
      public void Update()
      {
         if (Filter == null && currentFilter != null)
         {
            currentFilter = null;
            onFilterChange();
         }
         else if (Filter != null && (currentFilter == null || (currentFilter != null && !currentFilter.Equals(Filter))))
         {
            // A fresh copy is taken so that the next comparison runs against this state.
            currentFilter = new RecordFilter(Filter);
            onFilterChange();
         }
      }

      /// <summary>
      /// Gets the total playtime for all records from the set (read-only).
      /// </summary>
      /// <value>The total playtime for all records from the set.</value>
      public double TotalPlaytime { get { return Records.Aggregate(0.0, (current, record) => current + record.Duration); } }

      /// <summary>
      /// Gets the total size for all records from the set (read-only).
      /// </summary>
      /// <value>The total size for all records from the set.</value>
      public long TotalSize { get { return Records.Sum(record => record.FileSize); } }

      /// <summary>
      /// Gets the records with an optional filter (read-only).
      /// </summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records from the set.</returns>
      public List<Record> GetRecords(bool random = false, RecordFilter filter = null)
      {
         // This returns a new list, so the caller may change it without touching the caches.
         return filterRecords(random, getFilter(filter)).ToList();
      }

      /// <summary>
      /// Counts the records with an optional filter.
      /// </summary>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>Counts the records with an optional filter.</returns>
      public int CountRecords(RecordFilter filter = null)
      {
         // Count on the filtered set. For the unfiltered case this is the size of Records.
         return filterRecords(false, getFilter(filter)).Count();
      }

      /// <summary>
      /// Count the total playtime with an optional filter.
      /// </summary>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records from the set with an optional filter.</returns>
      public double PlaytimeRecords(RecordFilter filter = null)
      {
         // Aggregate with a 0.0 seed gives 0 for an empty set instead of throwing.
         return filterRecords(false, getFilter(filter)).Aggregate(0.0, (current, record) => current + record.Duration);
      }

      /// <summary>
      /// Count the total size with an optional filter.
      /// </summary>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records from the set with an optional filter.</returns>
      public long SizeRecords(RecordFilter filter = null)
      {
         // Sum over an empty set gives 0.
         return filterRecords(false, getFilter(filter)).Sum(record => record.FileSize);
      }

      /// <summary>
      /// Gets the records by file path.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by file path.</returns>
      public List<Record> RecordsByFilePath(bool desc = false, RecordFilter filter = null)
      {
         // Each RecordsBy method keeps one cache per direction. A filtered call reuses its list
         // only while the filter equals the stored copy. An unfiltered call reuses its list
         // whenever it is non-empty, so a set with no matching records recomputes on every call.
         // The returned list is the cache itself, and callers must not modify it.
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByFilePathFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath with filter DESC: NOT cached!");

                  // Filtering happens before sorting, so the sort only sees matching records.
                  recordsByFilePathDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.FilePath));
                  recordsByFilePathFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByFilePathDesc;
            }
            else
            {
               // The null check here is redundant in practice, since resetFilterLists clears the
               // lists but never nulls them.
               if (recordsByFilePathDesc != null && recordsByFilePathDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath without filter DESC: NOT cached!");

                  recordsByFilePathDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.FilePath));
                  // Nulling the key ensures that a later filtered call with any filter misses the
                  // cache and rebuilds.
                  recordsByFilePathFilterDesc = null;
               }

               return recordsByFilePathDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByFilePathFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath with filter ASC: NOT cached!");

                  recordsByFilePathAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.FilePath));
                  recordsByFilePathFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByFilePathAsc;
            }
            else
            {
               if (recordsByFilePathAsc != null && recordsByFilePathAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFilePath without filter ASC: NOT cached!");

                  recordsByFilePathAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.FilePath));
                  recordsByFilePathFilterAsc = null;
               }

               return recordsByFilePathAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by name.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by name.</returns>
      public List<Record> RecordsByName(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByNameFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName with filter DESC: NOT cached!");

                  recordsByNameDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Name));
                  recordsByNameFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByNameDesc;
            }
            else
            {
               if (recordsByNameDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName without filter DESC: NOT cached!");

                  recordsByNameDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Name));
                  recordsByNameFilterDesc = null;
               }

               return recordsByNameDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByNameFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName with filter ASC: NOT cached!");

                  recordsByNameAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Name));
                  recordsByNameFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByNameAsc;
            }
            else
            {
               if (recordsByNameAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByName without filter ASC: NOT cached!");

                  recordsByNameAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Name));
                  recordsByNameFilterAsc = null;
               }

               return recordsByNameAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by title.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by title.</returns>
      public List<Record> RecordsByTitle(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByTitleFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle with filter DESC: NOT cached!");

                  recordsByTitleDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Title));
                  recordsByTitleFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByTitleDesc;
            }
            else
            {
               if (recordsByTitleDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle without filter DESC: NOT cached!");

                  recordsByTitleDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Title));
                  recordsByTitleFilterDesc = null;
               }

               return recordsByTitleDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByTitleFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle with filter ASC: NOT cached!");

                  recordsByTitleAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Title));
                  recordsByTitleFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByTitleAsc;
            }
            else
            {
               if (recordsByTitleAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByTitle without filter ASC: NOT cached!");

                  recordsByTitleAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Title));
                  recordsByTitleFilterAsc = null;
               }

               return recordsByTitleAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by artist.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by artist.</returns>
      public List<Record> RecordsByArtist(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByArtistFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist with filter DESC: NOT cached!");

                  // Ties on artist are broken by name ascending, even in descending order. This
                  // applies to all the secondary sorts below.
                  recordsByArtistDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Artist).ThenBy(entry => entry.Name));
                  recordsByArtistFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByArtistDesc;
            }
            else
            {
               if (recordsByArtistDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist without filter DESC: NOT cached!");

                  recordsByArtistDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Artist).ThenBy(entry => entry.Name));
                  recordsByArtistFilterDesc = null;
               }

               return recordsByArtistDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByArtistFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist with filter ASC: NOT cached!");

                  recordsByArtistAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Artist).ThenBy(entry => entry.Name));
                  recordsByArtistFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByArtistAsc;
            }
            else
            {
               if (recordsByArtistAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByArtist without filter ASC: NOT cached!");

                  recordsByArtistAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Artist).ThenBy(entry => entry.Name));
                  recordsByArtistFilterAsc = null;
               }

               return recordsByArtistAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by album.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by album.</returns>
      public List<Record> RecordsByAlbum(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByAlbumFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum with filter DESC: NOT cached!");

                  recordsByAlbumDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Album).ThenBy(entry => entry.Name));
                  recordsByAlbumFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByAlbumDesc;
            }
            else
            {
               if (recordsByAlbumDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum without filter DESC: NOT cached!");

                  recordsByAlbumDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Album).ThenBy(entry => entry.Name));
                  recordsByAlbumFilterDesc = null;
               }

               return recordsByAlbumDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByAlbumFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum with filter ASC: NOT cached!");

                  recordsByAlbumAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Album).ThenBy(entry => entry.Name));
                  recordsByAlbumFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByAlbumAsc;
            }
            else
            {
               if (recordsByAlbumAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByAlbum without filter ASC: NOT cached!");

                  recordsByAlbumAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Album).ThenBy(entry => entry.Name));
                  recordsByAlbumFilterAsc = null;
               }

               return recordsByAlbumAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by genre.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by genre.</returns>
      public List<Record> RecordsByGenre(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByGenreFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre with filter DESC: NOT cached!");

                  recordsByGenreDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Genre).ThenBy(entry => entry.Name));
                  recordsByGenreFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByGenreDesc;
            }
            else
            {
               if (recordsByGenreDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre without filter DESC: NOT cached!");

                  recordsByGenreDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Genre).ThenBy(entry => entry.Name));
                  recordsByGenreFilterDesc = null;
               }

               return recordsByGenreDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByGenreFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre with filter ASC: NOT cached!");

                  recordsByGenreAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Genre).ThenBy(entry => entry.Name));
                  recordsByGenreFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByGenreAsc;
            }
            else
            {
               if (recordsByGenreAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByGenre without filter ASC: NOT cached!");

                  recordsByGenreAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Genre).ThenBy(entry => entry.Name));
                  recordsByGenreFilterAsc = null;
               }

               return recordsByGenreAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by year.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by year.</returns>
      public List<Record> RecordsByYear(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByYearFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear with filter DESC: NOT cached!");

                  // Year is sorted numerically, so 999 comes before 2001 in ascending order.
                  recordsByYearDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Year).ThenBy(entry => entry.Name));
                  recordsByYearFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByYearDesc;
            }
            else
            {
               if (recordsByYearDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear without filter DESC: NOT cached!");

                  recordsByYearDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Year).ThenBy(entry => entry.Name));
                  recordsByYearFilterDesc = null;
               }

               return recordsByYearDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByYearFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear with filter ASC: NOT cached!");

                  recordsByYearAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Year).ThenBy(entry => entry.Name));
                  recordsByYearFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByYearAsc;
            }
            else
            {
               if (recordsByYearAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByYear without filter ASC: NOT cached!");

                  recordsByYearAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Year).ThenBy(entry => entry.Name));
                  recordsByYearFilterAsc = null;
               }

               return recordsByYearAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by duration.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by duration.</returns>
      public List<Record> RecordsByDuration(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByDurationFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration with filter DESC: NOT cached!");

                  recordsByDurationDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Duration).ThenBy(entry => entry.Name));
                  recordsByDurationFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByDurationDesc;
            }
            else
            {
               if (recordsByDurationDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration without filter DESC: NOT cached!");

                  recordsByDurationDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Duration).ThenBy(entry => entry.Name));
                  recordsByDurationFilterDesc = null;
               }

               return recordsByDurationDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByDurationFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration with filter ASC: NOT cached!");

                  recordsByDurationAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Duration).ThenBy(entry => entry.Name));
                  recordsByDurationFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByDurationAsc;
            }
            else
            {
               if (recordsByDurationAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByDuration without filter ASC: NOT cached!");

                  recordsByDurationAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Duration).ThenBy(entry => entry.Name));
                  recordsByDurationFilterAsc = null;
               }

               return recordsByDurationAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by file size.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by file size.</returns>
      public List<Record> RecordsByFileSize(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByFileSizeFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize with filter DESC: NOT cached!");

                  recordsByFileSizeDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.FileSize).ThenBy(entry => entry.Name));
                  recordsByFileSizeFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByFileSizeDesc;
            }
            else
            {
               if (recordsByFileSizeDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize without filter DESC: NOT cached!");

                  recordsByFileSizeDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.FileSize).ThenBy(entry => entry.Name));
                  recordsByFileSizeFilterDesc = null;
               }

               return recordsByFileSizeDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByFileSizeFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize with filter ASC: NOT cached!");

                  recordsByFileSizeAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.FileSize).ThenBy(entry => entry.Name));
                  recordsByFileSizeFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByFileSizeAsc;
            }
            else
            {
               if (recordsByFileSizeAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFileSize without filter ASC: NOT cached!");

                  recordsByFileSizeAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.FileSize).ThenBy(entry => entry.Name));
                  recordsByFileSizeFilterAsc = null;
               }

               return recordsByFileSizeAsc;
            }
         }
      }

      /// <summary>
      /// Gets the records by format.
      /// </summary>
      /// <param name="desc">(Optional) Order by descending instead of ascending (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>All records ordered by format.</returns>
      public List<Record> RecordsByFormat(bool desc = false, RecordFilter filter = null)
      {
         RecordFilter newFilter = getFilter(filter);

         if (desc)
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByFormatFilterDesc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat with filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat with filter DESC: NOT cached!");

                  // Format is sorted by the enum's own ordering, not by its name text.
                  recordsByFormatDesc = new List<Record>(filterRecords(false, newFilter).OrderByDescending(entry => entry.Format).ThenBy(entry => entry.Name));
                  recordsByFormatFilterDesc = new RecordFilter(newFilter);
               }

               return recordsByFormatDesc;
            }
            else
            {
               if (recordsByFormatDesc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat without filter DESC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat without filter DESC: NOT cached!");

                  recordsByFormatDesc = new List<Record>(filterRecords(false, null).OrderByDescending(entry => entry.Format).ThenBy(entry => entry.Name));
                  recordsByFormatFilterDesc = null;
               }

               return recordsByFormatDesc;
            }
         }
         else
         {
            if (newFilter != null)
            {
               if (newFilter.Equals(recordsByFormatFilterAsc))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat with filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat with filter ASC: NOT cached!");

                  recordsByFormatAsc = new List<Record>(filterRecords(false, newFilter).OrderBy(entry => entry.Format).ThenBy(entry => entry.Name));
                  recordsByFormatFilterAsc = new RecordFilter(newFilter);
               }

               return recordsByFormatAsc;
            }
            else
            {
               if (recordsByFormatAsc.Count > 0)
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat without filter ASC: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("RecordsByFormat without filter ASC: NOT cached!");

                  recordsByFormatAsc = new List<Record>(filterRecords(false, null).OrderBy(entry => entry.Format).ThenBy(entry => entry.Name));
                  recordsByFormatFilterAsc = null;
               }

               return recordsByFormatAsc;
            }
         }
      }

      /// <summary>
      /// Gets a random record with an optional filter.
      /// </summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="index">(Optional) Index of the record</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>A random record with an optional filter if at least one exists, otherwise null.</returns>
      public Record RecordByIndex(bool random = false, int index = -1, RecordFilter filter = null)
      {
         // Index -1, the default, is out of range, so a random call gives a random record and a
         // plain call gives the first one.
         return recordByIndex(random, index, getFilter(filter));
      }

      /// <summary>
      /// Gets the next record with an optional filter.
      /// </summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>The next record with an optional filter if at least one exists, otherwise the same record.</returns>
      public Record Next(bool random = false, RecordFilter filter = null)
      {
         // After the last record this wraps to the first, and with no matching records it returns
         // null.
         return next(random, getFilter(filter));
      }

      /// <summary>
      /// Gets the previous record with an optional filter.
      /// </summary>
      /// <param name="random">(Optional) Select the records in random order (default: false)</param>
      /// <param name="filter">(Optional) Filter for the result set. If no filter is provided, the local filter will be used. If no local filter exists, the global filter from ISet will be used (default: null, optional).</param>
      /// <returns>The previous record with an optional filter if at least one exists, otherwise null.</returns>
      public Record Previous(bool random = false, RecordFilter filter = null)
      {
         // Before the first record this wraps to the last, and with no matching records it returns
         // null.
         return previous(random, getFilter(filter));
      }

      /// <summary>
      /// Randomizes the order of the records.
      /// </summary>
      /// <param name="resetIndex">(Optional) Reset the random index (default: true)</param>
      public void RandomizeRecords(bool resetIndex = true)
      {
         // This shuffles randomRecords in place. Any cached random filter result is not rebuilt by
         // this call.
         randomRecords.CTShuffle();

         if (resetIndex)
            randomRecordIndex = 0;
      }

      #endregion


      #region Private methods

      /// <summary>
      /// The random path reads from the shuffled list. An index outside 0..Count-1 picks a random
      /// position there, while in plain order it falls back to the first record. The chosen
      /// position is stored, so Next and Previous continue from it. With no matching records this
      /// returns null and leaves both indices as they were.
      /// </summary>
      private Record recordByIndex(bool random = false, int index = -1, RecordFilter filter = null)
      {
         List<Record> records = new List<Record>(filterRecords(random, filter));

         if (records.Count > 0)
         {
            if (random)
            {
               if (index > -1 && index < records.Count)
               {
                  randomRecordIndex = index;
               }
               else
               {
                  // The int overload of Random.Range excludes the upper bound, so the result
                  // always lies in 0..Count-1.
                  randomRecordIndex = UnityEngine.Random.Range(0, records.Count);
               }

               return records[randomRecordIndex];
            }
            else
            {
               if (index > -1 && index < records.Count)
               {
                  recordIndex = index;
               }
               else
               {
                  recordIndex = 0;
               }

               return records[recordIndex];
            }
         }

         return null;
      }

      /// <summary>
      /// Steps one forward and wraps to the start. With 3 records and index 2, the index becomes 0.
      /// An index of -1, or one past the end after the list shrank, also restarts at 0.
      /// </summary>
      private Record next(bool random = false, RecordFilter filter = null)
      {
         List<Record> records = new List<Record>(filterRecords(random, filter));

         if (random)
         {
            if (randomRecordIndex > -1 && randomRecordIndex + 1 < records.Count)
            {
               randomRecordIndex++;
            }
            else
            {
               // This also sets the index to 0 when the list is empty, and null is then returned
               // below.
               randomRecordIndex = 0;
            }

            if (records.Count > 0)
            {
               return records[randomRecordIndex];
            }
         }
         else
         {
            if (recordIndex > -1 && recordIndex + 1 < records.Count)
            {
               recordIndex++;
            }
            else
            {
               recordIndex = 0;
            }

            if (records.Count > 0)
            {
               return records[recordIndex];
            }
         }

         return null;
      }

      /// <summary>
      /// Steps one back and wraps to the end. With 3 records and index 0, the index becomes 2. An
      /// index out of range also jumps to the last record.
      /// </summary>
      private Record previous(bool random = false, RecordFilter filter = null)
      {
         List<Record> records = new List<Record>(filterRecords(random, filter));

         if (random)
         {
            if (randomRecordIndex > 0 && randomRecordIndex < records.Count)
            {
               randomRecordIndex--;
            }
            else
            {
               // With an empty list the index becomes -1. A following Next then starts at 0.
               randomRecordIndex = records.Count - 1;
            }

            if (records.Count > 0)
            {
               return records[randomRecordIndex];
            }
         }
         else
         {
            if (recordIndex > 0 && recordIndex < records.Count)
            {
               recordIndex--;
            }
            else
            {
               recordIndex = records.Count - 1;
            }

            if (records.Count > 0)
            {
               return records[recordIndex];
            }
         }

         return null;
      }

      /// <summary>
      /// An explicit filter wins only if it is actually filtering. Otherwise the component's Filter
      /// is used if it is filtering. Otherwise null means no filtering at all. The returned object
      /// is the caller's or the component's own instance, not a copy.
      /// </summary>
      private RecordFilter getFilter(RecordFilter filter)
      {
         if (filter != null && filter.isFiltering)
         {
            return filter;
         }
         else
         {
            if (Filter != null && Filter.isFiltering)
            {
               return Filter;
            }
            else
            {
               return null;
            }
         }
      }

      /// <summary>
      /// Returns the records that pass the filter, drawn from the shuffled copy when random is true
      /// and from Records otherwise. A filtered result is cached as a list together with a copy of
      /// the filter that made it, so a repeat call with an equal filter skips the query. The plain
      /// and random paths each keep their own cache and their own cleared flag.
      /// </summary>
      private IEnumerable<Record> filterRecords(bool random = false, RecordFilter filter = null)
      {
         if (random)
         {
            if (filter != null && filter.isFiltering)
            {
               clearedRandom = false;

               if (filter.Equals(lastRandomRecordFilter))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("filterRecords RND: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("filterRecords RND: NOT Cached!");

                  // A record passes only if every clause holds. A text field that is null or empty
                  // on the record always passes, whatever the filter asks for that field. The year
                  // bounds are inclusive on both ends, so with YearMin 1990 and YearMax 2000 both
                  // 1990 and 2000 pass. Format is matched on its ToString text, so the filter's
                  // Format values must use the enum names.
                  IEnumerable<Record> result = from entry in randomRecords
                                               where (string.IsNullOrEmpty(entry.FilePath) || entry.FilePath.CTContainsAny(filter.FilePath)) &&
                                                     (string.IsNullOrEmpty(entry.Name) || entry.Name.CTContainsAny(filter.Name)) &&
                                                     (string.IsNullOrEmpty(entry.Title) || entry.Title.CTContainsAny(filter.Title)) &&
                                                     (string.IsNullOrEmpty(entry.Artist) || entry.Artist.CTContainsAny(filter.Artist)) &&
                                                     (string.IsNullOrEmpty(entry.Album) || entry.Album.CTContainsAny(filter.Album)) &&
                                                     (string.IsNullOrEmpty(entry.Genre) || entry.Genre.CTContainsAny(filter.Genres)) &&
                                                     (entry.Year >= filter.YearMin && entry.Year <= filter.YearMax) &&
                                                     entry.Format.ToString().CTContainsAny(filter.Format)
                                               select entry;

                  // ToList runs the query once, so the cached list does not change if
                  // randomRecords changes later.
                  lastFilteredRandomRecords = result.ToList();
                  // The stored filter is a copy. A later edit to the caller's filter object then
                  // makes Equals fail and forces a new query instead of returning a stale result.
                  lastRandomRecordFilter = new RecordFilter(filter);
                  // Every new filtered result drops all sort caches and resets recordIndex to 0,
                  // because those caches were built from the previous result. The last-filter
                  // caches themselves are kept.
                  clearFilters(false, false);
               }

               return lastFilteredRandomRecords;
            }
            else
            {
               if (BaseConstants.DEV_DEBUG)
                  Debug.Log("filterRecords RND: No filtering!");

               // The clear runs only on the first unfiltered call after a filtered one. Repeated
               // unfiltered calls keep the sort caches they have built.
               if (!clearedRandom)
               {
                  // This clears both the plain and the random filter caches, not only the random
                  // one.
                  clearFilters(true, true);
                  clearedRandom = true;
               }

               // This returns the live list rather than a copy. Callers that index into it wrap it
               // in a new list first.
               return randomRecords;
            }
         }
         else
         {
            if (filter != null && filter.isFiltering)
            {
               cleared = false;

               if (filter.Equals(lastRecordFilter))
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("filterRecords: CACHED!");
               }
               else
               {
                  if (BaseConstants.DEV_DEBUG)
                     Debug.Log("filterRecords: NOT Cached!");

                  // This is the same predicate as the random branch, applied to Records. Any
                  // change to the matching rules must be made in both places.
                  IEnumerable<Record> result = from entry in Records
                                               where (string.IsNullOrEmpty(entry.FilePath) || entry.FilePath.CTContainsAny(filter.FilePath)) &&
                                                     (string.IsNullOrEmpty(entry.Name) || entry.Name.CTContainsAny(filter.Name)) &&
                                                     (string.IsNullOrEmpty(entry.Title) || entry.Title.CTContainsAny(filter.Title)) &&
                                                     (string.IsNullOrEmpty(entry.Artist) || entry.Artist.CTContainsAny(filter.Artist)) &&
                                                     (string.IsNullOrEmpty(entry.Album) || entry.Album.CTContainsAny(filter.Album)) &&
                                                     (string.IsNullOrEmpty(entry.Genre) || entry.Genre.CTContainsAny(filter.Genres)) &&
                                                     (entry.Year >= filter.YearMin && entry.Year <= filter.YearMax) &&
                                                     entry.Format.ToString().CTContainsAny(filter.Format)
                                               select entry;

                  lastFilteredRecords = result.ToList();
                  lastRecordFilter = new RecordFilter(filter);
                  clearFilters(false, false);
               }

               return lastFilteredRecords;
            }
            else
            {
               if (BaseConstants.DEV_DEBUG)
                  Debug.Log("filterRecords: No filtering!");

               if (!cleared)
               {
                  clearFilters(true, true);
                  cleared = true;
               }

               return Records;
            }
         }
      }

      /// <summary>
      /// The sort caches depend on the filtered set, so their filter keys are always nulled and
      /// their lists emptied, whichever flags are passed. The flags only decide which of the two
      /// last-filter caches are dropped.
      /// </summary>
      protected void clearFilters(bool clearLastFilter = true, bool clearLastRandomFilter = true)
      {
         if (clearLastFilter)
         {
            lastFilteredRecords = null;
            lastRecordFilter = null;
         }

         if (clearLastRandomFilter)
         {
            lastFilteredRandomRecords = null;
            lastRandomRecordFilter = null;
         }

         recordsByFilePathFilterDesc = null;
         recordsByFilePathFilterAsc = null;

         recordsByNameFilterDesc = null;
         recordsByNameFilterAsc = null;

         recordsByTitleFilterDesc = null;
         recordsByTitleFilterAsc = null;

         recordsByArtistFilterDesc = null;
         recordsByArtistFilterAsc = null;

         recordsByAlbumFilterDesc = null;
         recordsByAlbumFilterAsc = null;

         recordsByGenreFilterDesc = null;
         recordsByGenreFilterAsc = null;

         recordsByYearFilterDesc = null;
         recordsByYearFilterAsc = null;

         recordsByDurationFilterDesc = null;
         recordsByDurationFilterAsc = null;

         recordsByFileSizeFilterDesc = null;
         recordsByFileSizeFilterAsc = null;

         recordsByFormatFilterDesc = null;
         recordsByFormatFilterAsc = null;

         resetFilterLists();
      }

      /// <summary>
      /// This empties the sorted lists in place rather than replacing them, so a list returned
      /// earlier by a RecordsBy call becomes empty as well. An empty list is what marks the
      /// unfiltered sort caches as not built. recordIndex goes back to 0, while randomRecordIndex
      /// is left unchanged.
      /// </summary>
      protected void resetFilterLists()
      {
         recordsByFilePathDesc.Clear();
         recordsByFilePathAsc.Clear();

         recordsByNameDesc.Clear();
         recordsByNameAsc.Clear();

         recordsByTitleDesc.Clear();
         recordsByTitleAsc.Clear();

         recordsByArtistDesc.Clear();
         recordsByArtistAsc.Clear();

         recordsByAlbumDesc.Clear();
         recordsByAlbumAsc.Clear();

         recordsByGenreDesc.Clear();
         recordsByGenreAsc.Clear();

         recordsByYearDesc.Clear();
         recordsByYearAsc.Clear();

         recordsByDurationDesc.Clear();
         recordsByDurationAsc.Clear();

         recordsByFileSizeDesc.Clear();
         recordsByFileSizeAsc.Clear();

         recordsByFormatDesc.Clear();
         recordsByFormatAsc.Clear();

         recordIndex = 0;
      }

      /// <summary>
      /// Each record is duplicated through the Record copy constructor. The shuffled list therefore
      /// holds separate objects, not the same references as Records.
      /// </summary>
      protected static List<Record> cloneList(List<Record> listToClone)
      {
         List<Record> newList = new List<Record>(listToClone.Count);
         listToClone.ToList().ForEach((item) =>
         {
            newList.Add(new Record(item));
         });
         return newList;
      }

      /// <summary>
      /// Listeners are called synchronously. Subscribers are added and removed through the custom
      /// event accessors.
      /// </summary>
      protected virtual void onFilterChange()
      {
         if (Config.DEBUG)
            Debug.Log("onFilterChange");

         if (_filterChange != null)
            _filterChange();
      }

      /// <summary>
      /// Order matters here. The sort caches are emptied before the shuffled copy is rebuilt from
      /// Records and reshuffled, and listeners are notified only after that, so a handler already
      /// sees the new random order. RandomizeRecords(true) puts randomRecordIndex back to 0.
      /// </summary>
      protected virtual void onRecordsChange()
      {
         if (Config.DEBUG)
            Debug.Log("onRecordsChange BaseSet");

         resetFilterLists();
         records.Clear();
         randomRecords = cloneList(Records);
         RandomizeRecords(true);

         if (_recordsChange != null)
            _recordsChange();
      }

      /// <summary>
      /// The info text is passed through to listeners unchanged.
      /// </summary>
      protected virtual void onErrorProvider(string info)
      {
         if (Config.DEBUG)
            Debug.Log("onErrorProvider: " + info);

         if (_errorProvider != null)
            _errorProvider(info);
      }
      #endregion
   }
}
