namespace Crosstales.DJ.Model
{
   /// <summary>The formats of the audio files that a set reads.</summary>
   public enum AudioFormat
   {
      /// <summary>MPEG audio (.mp3).</summary>
      MP3,
      /// <summary>Ogg Vorbis (.ogg).</summary>
      OGG,
      /// <summary>Waveform audio (.wav).</summary>
      WAV
   }
}
