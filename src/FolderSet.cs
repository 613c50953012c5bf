using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Crosstales.DJ.Model;

namespace Crosstales.DJ.Set
{
   /// <summary>A set of the audio files directly in a folder.</summary>
   public class FolderSet : BaseSet
   {
      #region Variables

      [Tooltip("Folder with the audio files (MP3, OGG, WAV).")]
      public string Path;

      /// <summary>
      /// The loaded records. BaseSet empties its own list `records` on every change, so they are
      /// kept here.
      /// </summary>
      private List<Record> folderRecords = new List<Record>();
      private bool loaded = false;

      #endregion


      #region Properties

      /// <summary>
      /// Gets the records from the set, in the folder's file-name order.
      /// </summary>
      /// <value>The records from the set.</value>
      public override List<Record> Records
      {
         get { return folderRecords; }
      }

      /// <summary>Indicates if the set is ready.</summary>
      /// <returns>True once a load has finished.</returns>
      public override bool isReady
      {
         get { return loaded; }
      }

      #endregion


      #region Public methods

      /// <summary>
      /// Loads one record for each audio file directly in Path, with the tags that can be read.
      /// A missing folder, or a file whose tags can't be read, is reported through OnErrorProvider.
      /// </summary>
      public override void Load()
      {
         List<Record> newRecords = new List<Record>();

         if (string.IsNullOrEmpty(Path) || !Directory.Exists(Path))
         {
            onErrorProvider("Folder not found: '" + Path + "'");
         }
         else
         {
            foreach (string file in Directory.GetFiles(Path).OrderBy(file => System.IO.Path.GetFileName(file), StringComparer.Ordinal))
            {
               string extension = System.IO.Path.GetExtension(file).TrimStart('.');

               foreach (AudioFormat format in Enum.GetValues<AudioFormat>())
               {
                  if (format.ToString().Equals(extension, StringComparison.OrdinalIgnoreCase))
                     newRecords.Add(readRecord(file, format));
               }
            }
         }

         folderRecords = newRecords;
         loaded = true;
         onRecordsChange();
      }

      #endregion


      #region Private methods

      /// <summary>
      /// Creates the record of a file. A file whose tags can't be read keeps its file data.
      /// </summary>
      private Record readRecord(string file, AudioFormat format)
      {
         string title = null;
         string artist = null;
         string album = null;
         string genre = null;
         int year = 0;
         double duration = 0;

         try
         {
            using (TagLib.File tagFile = TagLib.File.Create(file))
            {
               title = tagFile.Tag.Title;
               artist = tagFile.Tag.FirstPerformer;
               album = tagFile.Tag.Album;
               genre = tagFile.Tag.FirstGenre;
               year = (int)tagFile.Tag.Year;
               duration = tagFile.Properties.Duration.TotalSeconds;
            }
         }
         catch (Exception ex)
         {
            onErrorProvider("Could not read the tags of '" + file + "': " + ex.Message);
         }

         return new Record(file, System.IO.Path.GetFileNameWithoutExtension(file), title, artist, album, genre, year, duration, new FileInfo(file).Length, format);
      }

      #endregion
   }
}
