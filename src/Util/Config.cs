namespace Crosstales.DJ.Util
{
   /// <summary>Configuration of the sets.</summary>
   public static class Config
   {
      #region Variables

      /// <summary>Logs the events of the sets when true (default: false).</summary>
      public static bool DEBUG = false;

      #endregion
   }
}
