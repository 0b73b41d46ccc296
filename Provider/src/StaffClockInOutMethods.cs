/*
 * Recognises the signature clock method by name.
 */
namespace Provider
{
    public static class StaffClockInOutMethods
    {
        #region fields/enums/...
        public const string Signature = "Signature";
        #endregion fields/enums/...
        #region public methods
        /// <summary>
        /// Lower-cases both sides with the invariant culture, so "SIGNATURE" also matches; a null
        /// method throws.
        /// </summary>
        public static bool IsSignature(string method)
        {
            return method.ToLowerInvariant().Equals(Signature.ToLowerInvariant());
        }
        #endregion public methods
    }
}
