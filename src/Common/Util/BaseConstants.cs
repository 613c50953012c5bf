namespace Crosstales.Common.Util
{
   /// <summary>Constants shared by all parts.</summary>
   public static class BaseConstants
   {
      #region Variables

      /// <summary>Logs the cache decisions of the sets when true (default: false).</summary>
      public static bool DEV_DEBUG = false;

      #endregion
   }
}
