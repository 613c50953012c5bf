using System;

namespace Crosstales.DJ.Model
{
   /// <summary>A filter for records. Each text field holds search terms split at spaces.</summary>
   [Serializable]
   public class RecordFilter
   {
      #region Variables

      /// <summary>Search terms for the file path.</summary>
      public string FilePath;

      /// <summary>Search terms for the name.</summary>
      public string Name;

      /// <summary>Search terms for the title.</summary>
      public string Title;

      /// <summary>Search terms for the artist.</summary>
      public string Artist;

      /// <summary>Search terms for the album.</summary>
      public string Album;

      /// <summary>Search terms for the genre.</summary>
      public string Genres;

      /// <summary>The lowest year (inclusive, default: 0).</summary>
      public int YearMin = 0;

      /// <summary>The highest year (inclusive, default: 9999).</summary>
      public int YearMax = 9999;

      /// <summary>The names of the formats, e.g. "MP3 WAV".</summary>
      public string Format;

      #endregion


      #region Constructors

      /// <summary>Creates a filter that lets every record pass.</summary>
      public RecordFilter()
      {
      }

      /// <summary>Creates a copy of a filter.</summary>
      /// <param name="filter">The filter to copy.</param>
      public RecordFilter(RecordFilter filter)
      {
         FilePath = filter.FilePath;
         Name = filter.Name;
         Title = filter.Title;
         Artist = filter.Artist;
         Album = filter.Album;
         Genres = filter.Genres;
         YearMin = filter.YearMin;
         YearMax = filter.YearMax;
         Format = filter.Format;
      }

      #endregion


      #region Properties

      /// <summary>Indicates if the filter is filtering.</summary>
      /// <returns>True if a text field is set or a year bound differs from its default.</returns>
      public bool isFiltering
      {
         get
         {
            return !string.IsNullOrEmpty(FilePath) || !string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(Title) ||
                   !string.IsNullOrEmpty(Artist) || !string.IsNullOrEmpty(Album) || !string.IsNullOrEmpty(Genres) ||
                   !string.IsNullOrEmpty(Format) || YearMin != 0 || YearMax != 9999;
         }
      }

      #endregion


      #region Overridden methods

      /// <summary>Compares every field with another filter.</summary>
      /// <param name="obj">The other filter.</param>
      /// <returns>True if obj is a filter with equal fields.</returns>
      public override bool Equals(object obj)
      {
         RecordFilter other = obj as RecordFilter;

         return other != null && FilePath == other.FilePath && Name == other.Name && Title == other.Title &&
                Artist == other.Artist && Album == other.Album && Genres == other.Genres &&
                YearMin == other.YearMin && YearMax == other.YearMax && Format == other.Format;
      }

      /// <summary>A hash code of every field, to match Equals.</summary>
      /// <returns>The hash code.</returns>
      public override int GetHashCode()
      {
         return HashCode.Combine(HashCode.Combine(FilePath, Name, Title, Artist, Album), Genres, YearMin, YearMax, Format);
      }

      #endregion
   }
}
