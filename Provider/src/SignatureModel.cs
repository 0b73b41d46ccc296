namespace Provider
{
    /// <summary>
    /// Who signed a roll call and the file name of the signature image.
    /// </summary>
    public class SignatureModel
    {
        public int ContactId { get; set; }
        public string ContactName { get; set; }
        /// <summary>
        /// The contact's type; -1 is a staff member.
        /// </summary>
        public int ContactTypeId { get; set; }
        public string SignatureImage { get; set; }
    }

    /// <summary>
    /// Roll-call status thresholds (AttendanceBLL.IsSignIn/IsSignOut) and the action id of a
    /// missing-signature roll call.
    /// </summary>
    public enum RollCallType
    {
        SignIn = (int)RollCallStatusEnum.SignedIn,
        SignInDone = (int)RollCallStatusEnum.SignedInBatch,
        SignOutDone = (int)RollCallStatusEnum.AbsentBatch,
        MissingSignature = (int)ActionTypeEnum.UpdateMissingSignature
    }

    /// <summary>
    /// DataSource.Multiple is the number of days either side of the site date in which a parent's
    /// OSCAR review date is shown at signing.
    /// </summary>
    public enum DataSource
    {
        Multiple = 30
    }
}
