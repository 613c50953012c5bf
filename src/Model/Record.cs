using System;

namespace Crosstales.DJ.Model
{
   /// <summary>An audio record: a file with its tags.</summary>
   [Serializable]
   public class Record
   {
      #region Variables

      /// <summary>The full path of the file.</summary>
      public string FilePath;

      /// <summary>The file name without extension.</summary>
      public string Name;

      /// <summary>The title from the tags.</summary>
      public string Title;

      /// <summary>The artist from the tags.</summary>
      public string Artist;

      /// <summary>The album from the tags.</summary>
      public string Album;

      /// <summary>The genre from the tags.</summary>
      public string Genre;

      /// <summary>The year from the tags (0 when unknown).</summary>
      public int Year;

      /// <summary>The duration in seconds.</summary>
      public double Duration;

      /// <summary>The size of the file in bytes.</summary>
      public long FileSize;

      /// <summary>The format of the file.</summary>
      public AudioFormat Format;

      #endregion


      #region Constructors

      /// <summary>Creates a record from a file's data and tags.</summary>
      /// <param name="filePath">The full path of the file.</param>
      /// <param name="name">The file name without extension.</param>
      /// <param name="title">The title.</param>
      /// <param name="artist">The artist.</param>
      /// <param name="album">The album.</param>
      /// <param name="genre">The genre.</param>
      /// <param name="year">The year (0 when unknown).</param>
      /// <param name="duration">The duration in seconds.</param>
      /// <param name="fileSize">The size of the file in bytes.</param>
      /// <param name="format">The format of the file.</param>
      public Record(string filePath, string name, string title, string artist, string album, string genre, int year, double duration, long fileSize, AudioFormat format)
      {
         FilePath = filePath;
         Name = name;
         Title = title;
         Artist = artist;
         Album = album;
         Genre = genre;
         Year = year;
         Duration = duration;
         FileSize = fileSize;
         Format = format;
      }

      /// <summary>Creates a copy of a record.</summary>
      /// <param name="record">The record to copy.</param>
      public Record(Record record) : this(record.FilePath, record.Name, record.Title, record.Artist, record.Album, record.Genre, record.Year, record.Duration, record.FileSize, record.Format)
      {
      }

      #endregion
   }
}
