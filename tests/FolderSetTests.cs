/*
 * Checks a FolderSet against a temporary folder written fresh for each test: the constructor
 * builds the files and calls Start, each test calls Load itself, and Dispose deletes the folder.
 * Expected values are traced by hand from the fixture tags, lengths and names, and most are
 * written as record names joined by spaces. Tests share no state, since xUnit creates a new class
 * instance for every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.DJ.Model;
using Crosstales.DJ.Set;
using Xunit;
using Record = Crosstales.DJ.Model.Record;

namespace Tests
{
   /// <summary>
   /// Each test gets a folder of WAV files tagged with TagLibSharp, an untagged WAV, an MP3 whose
   /// tags can't be read and a text file, loaded by a FolderSet as Unity would run it.
   /// In file-name order the records are: a, b-side, b, d, e.
   /// </summary>
   public class FolderSetTests : IDisposable
   {
      /// <summary>
      /// The GUID in "N" form gives each instance its own folder, so tests never see each other's
      /// files.
      /// </summary>
      private readonly string folder = Path.Combine(Path.GetTempPath(), "set-tests-" + Guid.NewGuid().ToString("N"));
      private readonly FolderSet set = new FolderSet();
      private readonly List<string> errors = new List<string>();
      private int recordsChanges;

      public FolderSetTests()
      {
         Directory.CreateDirectory(folder);
         // Durations of 1, 3, 2 and 1 s and these tags create ties for the sorts: b and b-side
         // share the artist Amber, a and b-side the album One, and a and d a duration of 1 s.
         writeWav("a.wav", 1, "Alpha", "Cobalt", "One", "Rock", 1990);
         writeWav("b.wav", 3, "Beta", "Amber", "Two", "Pop", 2000);
         writeWav("b-side.wav", 2, "Gamma", "Amber", "One", "Jazz", 2001);
         // The upper-case extension shows that WAV is matched ignoring case, and with a null title
         // no tags are written.
         writeWav("d.WAV", 1, null, null, null, null, 0);
         // A hundred zero bytes with an .mp3 extension, which the tests expect to fail tag reading
         // and so produce the single error.
         File.WriteAllBytes(Path.Combine(folder, "e.mp3"), new byte[100]);
         // Its extension matches no AudioFormat, so it yields no record.
         File.WriteAllText(Path.Combine(folder, "notes.txt"), "not audio");

         set.Path = folder;
         set.OnErrorProvider += info => errors.Add(info);
         set.OnRecordsChange += () => recordsChanges++;
         // Load is left to each test so that isReady can be checked before it.
         set.Start();
      }

      public void Dispose()
      {
         Directory.Delete(folder, true);
      }

      /// <summary>Writes a mono 8 kHz 8-bit PCM WAV of the given length and tags it.</summary>
      private void writeWav(string name, int seconds, string title, string artist, string album, string genre, int year)
      {
         string path = Path.Combine(folder, name);
         // At 8000 one-byte samples per second, 1 s of audio is 8000 data bytes.
         int dataSize = 8000 * seconds;

         using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
         {
            writer.Write("RIFF".ToCharArray());
            // The RIFF size counts everything after this field: 4 bytes of "WAVE", 8 of fmt
            // header, 16 of fmt body and 8 of data header make 36, plus the samples.
            writer.Write(36 + dataSize);
            writer.Write("WAVEfmt ".ToCharArray());
            // fmt body of length 16, then PCM format 1, one channel, 8000 Hz, a byte rate of 8000
            // (8000 × 1 channel × 1 byte), block align 1 and 8 bits per sample.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(8000);
            writer.Write(8000);
            writer.Write((short)1);
            writer.Write((short)8);
            writer.Write("data".ToCharArray());
            writer.Write(dataSize);
            // 128 is the midpoint of unsigned 8-bit PCM, that is silence.
            writer.Write(Enumerable.Repeat((byte)128, dataSize).ToArray());
         }

         // Untagged files skip TagLib, so d keeps only its audio.
         if (title != null)
         {
            using (TagLib.File file = TagLib.File.Create(path))
            {
               file.Tag.Title = title;
               file.Tag.Performers = new[] { artist };
               file.Tag.Album = album;
               file.Tag.Genres = new[] { genre };
               file.Tag.Year = (uint)year;
               file.Save();
            }
         }
      }

      private static string names(IEnumerable<Record> records)
      {
         return string.Join(" ", records.Select(record => record.Name));
      }

      private Record record(string name)
      {
         // Single throws unless exactly one record has the name, so a duplicate or missing record
         // fails the test.
         return set.Records.Single(record => record.Name == name);
      }

      [Fact]
      public void Load_ReadsTheAudioFilesWithTheirTags()
      {
         Assert.False(set.isReady);

         set.Load();

         Assert.True(set.isReady);
         Assert.Equal(1, recordsChanges);
         Assert.Equal("a b-side b d e", names(set.Records));

         Record a = record("a");
         Assert.Equal(Path.Combine(folder, "a.wav"), a.FilePath);
         Assert.Equal(new FileInfo(a.FilePath).Length, a.FileSize);
         Assert.Equal(AudioFormat.WAV, a.Format);
         Assert.Equal(new object[] { "Alpha", "Cobalt", "One", "Rock", 1990 }, new object[] { a.Title, a.Artist, a.Album, a.Genre, a.Year });
         // 8000 bytes at a byte rate of 8000 give 1.0 s, compared to two decimal places.
         Assert.Equal(1.0, a.Duration, 2);

         Assert.Equal(AudioFormat.WAV, record("d").Format);
         Assert.Null(record("d").Title);

         // The MP3 has no readable tags: it stays with its file data, and the error names it.
         Record e = record("e");
         Assert.Equal(new object[] { AudioFormat.MP3, 100L, 0, 0.0 }, new object[] { e.Format, e.FileSize, e.Year, e.Duration });
         Assert.Contains("e.mp3", Assert.Single(errors));

         // A second Load replaces the records instead of adding to them: still five, and a second
         // change event.
         set.Load();

         Assert.Equal(5, set.Records.Count);
         Assert.Equal(2, recordsChanges);
      }

      [Fact]
      public void Load_MissingFolder_IsReportedAndReplacesTheRecords()
      {
         // Loading the good folder first shows that a failed load empties records that already
         // existed.
         set.Load();
         errors.Clear();
         string missing = Path.Combine(folder, "missing");
         set.Path = missing;

         set.Load();

         Assert.Contains(missing, Assert.Single(errors));
         // Load marks the set ready even when the folder is missing.
         Assert.True(set.isReady);
         Assert.Empty(set.Records);
         Assert.Empty(set.GetRecords(true));
         Assert.Null(set.RecordByIndex());
         Assert.Null(set.Next());
         Assert.Null(set.Previous(true));
      }

      [Fact]
      public void GetRecords_PlainAndShuffled()
      {
         set.Load();

         List<Record> plain = set.GetRecords();
         Assert.Equal("a b-side b d e", names(plain));
         // Clearing the returned list leaves the count at 5, so GetRecords hands out a list of its
         // own.
         plain.Clear();
         Assert.Equal(5, set.CountRecords());

         List<Record> shuffled = set.GetRecords(true);
         Assert.Equal(set.Records.Select(record => record.FilePath).OrderBy(path => path), shuffled.Select(record => record.FilePath).OrderBy(path => path));
         // Record does not override Equals, so this compares references: the shuffled entries are
         // copies, not the loaded objects.
         Assert.All(shuffled, copy => Assert.DoesNotContain(copy, set.Records));

         // The chance that 50 shuffles of 5 records all keep one order is nil.
         string order = names(shuffled);
         int tries = 0;
         // Relies on GetRecords(true) keeping one order between RandomizeRecords calls; the
         // post-increment caps the loop at 50 reshuffles, and it stops at the first differing
         // order.
         while (names(set.GetRecords(true)) == order && tries++ < 50)
            set.RandomizeRecords();
         Assert.NotEqual(order, names(set.GetRecords(true)));
      }

      /// <summary>The names that pass the filter, the same in plain and in shuffled order.</summary>
      private string filtered(RecordFilter filter)
      {
         string plain = names(set.GetRecords(false, filter));
         // Ordinal path order equals file-name order here, since every path shares the folder
         // prefix, so sorting the shuffled result must restore the plain one.
         Assert.Equal(plain, names(set.GetRecords(true, filter).OrderBy(record => record.FilePath, StringComparer.Ordinal)));
         return plain;
      }

      [Fact]
      public void GetRecords_Filter()
      {
         set.Load();

         // Any of the terms, ignoring case; a double space adds no empty term. A record whose
         // field is empty passes.
         RecordFilter title = new RecordFilter { Title = "ALP  gamma" };
         Assert.Equal("a b-side d e", filtered(title));

         // The year 0 of d and e falls below 1990, so unlike empty text an unknown year does not
         // pass; b-side's 2001 exceeds 2000.
         Assert.Equal("a b", filtered(new RecordFilter { YearMin = 1990, YearMax = 2000 }));
         Assert.Equal("e", filtered(new RecordFilter { Format = "MP3" }));
         // Lower-case terms still match WAV, and no file is OGG.
         Assert.Equal("a b-side b d", filtered(new RecordFilter { Format = "ogg wav" }));

         // The component's Filter serves when no filter, or one that does not filter, is given.
         set.Filter = new RecordFilter { Genres = "jazz" };
         Assert.Equal("b-side d e", filtered(null));
         Assert.Equal("b-side d e", filtered(new RecordFilter()));
         // An explicit filter that filters replaces Filter rather than joining it: a, whose genre
         // is Rock, passes again.
         Assert.Equal("a b-side d e", filtered(title));
      }

      [Fact]
      public void Totals_CountPlaytimeAndSize()
      {
         set.Load();
         set.Filter = new RecordFilter { Artist = "amber" };
         long size = set.Records.Where(record => record.Name != "a").Sum(record => new FileInfo(record.FilePath).Length);

         // Filtering on Amber keeps b, b-side and the untagged d and e and drops a (Cobalt): 4
         // records and 3 + 2 + 1 + 0 = 6 s.
         Assert.Equal(4, set.CountRecords());
         Assert.Equal(6.0, set.PlaytimeRecords(), 2);
         Assert.Equal(size, set.SizeRecords());
         Assert.Equal(1, set.CountRecords(new RecordFilter { Format = "MP3" }));

         // The Total properties ignore Filter: 1 + 3 + 2 + 1 + 0 = 7 s and the size of every file.
         Assert.Equal(7.0, set.TotalPlaytime, 2);
         Assert.Equal(size + new FileInfo(record("a").FilePath).Length, set.TotalSize);
      }

      [Fact]
      public void RecordsBy_SortInBothDirections()
      {
         set.Load();

         Func<bool, RecordFilter, List<Record>>[] sorts =
         {
            (desc, filter) => set.RecordsByFilePath(desc, filter), (desc, filter) => set.RecordsByName(desc, filter),
            (desc, filter) => set.RecordsByTitle(desc, filter), (desc, filter) => set.RecordsByArtist(desc, filter),
            (desc, filter) => set.RecordsByAlbum(desc, filter), (desc, filter) => set.RecordsByGenre(desc, filter),
            (desc, filter) => set.RecordsByYear(desc, filter), (desc, filter) => set.RecordsByDuration(desc, filter),
            (desc, filter) => set.RecordsByFileSize(desc, filter), (desc, filter) => set.RecordsByFormat(desc, filter)
         };
         // Ties (same artist, album, duration, format) are broken by name, which differs from the
         // file-name order of the records: b sorts before b-side.
         string[] ascending =
         {
            "a b-side b d e", "a b b-side d e", "d e a b b-side",
            "d e b b-side a", "d e a b-side b", "d e b-side b a",
            "d e a b b-side", "e a d b-side b", "e d a b-side b",
            "e a b b-side d"
         };
         // Only the key's direction flips: ties stay in ascending name order, and null fields come
         // first ascending and last descending. Artist descending gives Cobalt a, then the Amber
         // tie b, b-side, then the null d, e. For file size, a and d both hold 1 s but d carries
         // no tags and so is smaller, and e's 100 bytes are the least.
         string[] descending =
         {
            "e d b b-side a", "e d b-side b a", "b-side b a d e",
            "a b b-side d e", "b a b-side d e", "a b b-side d e",
            "b-side b a d e", "b b-side a d e", "b b-side a d e",
            "a b b-side d e"
         };

         // Unfiltered, then through the filtered branch with a filter that every record passes.
         foreach (RecordFilter filter in new[] { null, new RecordFilter { YearMax = 9998 } })
         {
            // YearMax 9998 makes isFiltering true while every year, at most 2001, still passes, so
            // the filtered branch must give the same orders.
            for (int ii = 0; ii < sorts.Length; ii++)
            {
               Assert.Equal(ascending[ii], names(sorts[ii](false, filter)));
               Assert.Equal(descending[ii], names(sorts[ii](true, filter)));
            }
         }
      }

      [Fact]
      public void RecordsBy_EditedFilterRebuildsTheCachedSort()
      {
         set.Load();
         RecordFilter filter = new RecordFilter { Artist = "amber" };
         Assert.Equal("b b-side d e", names(set.RecordsByName(false, filter)));

         // The same instance is edited in place, so any sort kept for it must follow its contents,
         // not its reference.
         filter.Artist = "cobalt";

         // Cobalt matches a, and d and e pass with null artists.
         Assert.Equal("a d e", names(set.RecordsByName(false, filter)));
         Assert.Equal("e d b-side b a", names(set.RecordsByName(true)));
      }

      [Fact]
      public void Step_PlainOrderWrapsAtBothEnds()
      {
         set.Load();

         // Index 1 in file-name order is b-side, and Next continues from it to b.
         Assert.Equal("b-side", set.RecordByIndex(false, 1).Name);
         Assert.Equal("b", set.Next().Name);
         // An index past the end, 99 with five records, yields the first record here.
         Assert.Equal("a", set.RecordByIndex(false, 99).Name);
         // Previous from the first record wraps to the last, and Next from e wraps back to a.
         Assert.Equal("e", set.Previous().Name);
         Assert.Equal("a", set.Next().Name);

         RecordFilter filter = new RecordFilter { Artist = "amber" };
         // In the Amber-filtered list of b-side, b, d and e, Previous returns the last, e.
         Assert.Equal("e", set.Previous(false, filter).Name);
         // No record passes an OGG filter, so stepping returns null.
         Assert.Null(set.Next(false, new RecordFilter { Format = "OGG" }));
      }

      [Fact]
      public void Step_RandomOrderStaysInTheShuffledList()
      {
         set.Load();
         List<Record> shuffled = set.GetRecords(true);

         // Assert.Same shows that random stepping returns the objects of the shuffled list, which
         // keeps its order across calls: from 3, Next goes to 4 and wraps to 0, and Previous wraps
         // back to 4, then to 3.
         Assert.Same(shuffled[3], set.RecordByIndex(true, 3));
         Assert.Same(shuffled[4], set.Next(true));
         Assert.Same(shuffled[0], set.Next(true));
         Assert.Same(shuffled[4], set.Previous(true));
         Assert.Same(shuffled[3], set.Previous(true));
         Assert.Contains(set.RecordByIndex(true), shuffled);
      }

      [Fact]
      public void Update_RaisesFilterChangeOncePerChange()
      {
         int changes = 0;
         set.OnFilterChange += () => changes++;

         set.Update();
         Assert.Equal(0, changes);

         set.Filter = new RecordFilter { Artist = "amber" };
         set.Update();
         set.Update();
         Assert.Equal(1, changes);

         // Editing a field of the assigned filter counts as a change as well, and a second Update
         // without an edit raises nothing.
         set.Filter.Artist = "cobalt";
         set.Update();
         set.Update();
         Assert.Equal(2, changes);

         // Clearing the filter to null is the third change.
         set.Filter = null;
         set.Update();
         set.Update();
         Assert.Equal(3, changes);

         // A Filter that was set before Start is no change.
         FolderSet started = new FolderSet { Filter = new RecordFilter { Genres = "jazz" } };
         started.OnFilterChange += () => changes++;
         started.Start();
         started.Update();
         Assert.Equal(3, changes);
      }

      [Fact]
      public void RecordFilter_EveryFieldCountsForEqualsAndFiltering()
      {
         Action<RecordFilter>[] edits =
         {
            f => f.FilePath = "x", f => f.Name = "x", f => f.Title = "x", f => f.Artist = "x", f => f.Album = "x",
            f => f.Genres = "x", f => f.YearMin = 1, f => f.YearMax = 2000, f => f.Format = "WAV"
         };
         RecordFilter plain = new RecordFilter();
         Assert.False(plain.isFiltering);

         foreach (Action<RecordFilter> edit in edits)
         {
            RecordFilter edited = new RecordFilter();
            edit(edited);
            RecordFilter copy = new RecordFilter(edited);

            // Each single edit moves one field off its default, YearMin 1 and YearMax 2000
            // included, so the filter filters, differs from a plain one, and its copy matches it
            // in Equals and in hash code.
            Assert.True(edited.isFiltering);
            Assert.False(plain.Equals(edited));
            Assert.True(copy.Equals(edited));
            Assert.Equal(edited.GetHashCode(), copy.GetHashCode());
         }
      }
   }
}
