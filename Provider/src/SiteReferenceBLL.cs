/*
 * Reads and adds site reference texts, such as absent reasons, through SiteReferenceDAL, passing
 * ReferenceTypeEnum to storage as its integer value. InsertInitialReferences saves four localized
 * absent reasons, and each call runs all four saves again.
 */
using System.Collections.Generic;

namespace Provider
{
    public class SiteReferenceBLL
    {
        SiteReferenceDAL siteReferenceDAL;

        public SiteReferenceBLL()
        {
            siteReferenceDAL = new SiteReferenceDAL();
        }

        public IList<SiteReference> Get(ReferenceTypeEnum type)
        {
            return siteReferenceDAL.GetReferences((int)type);
        }

        public void InsertInitialReferences()
        {
            siteReferenceDAL.SaveReference((int)ReferenceTypeEnum.AbsentReason, AppResources.absentReason1);
            siteReferenceDAL.SaveReference((int)ReferenceTypeEnum.AbsentReason, AppResources.absentReason2);
            siteReferenceDAL.SaveReference((int)ReferenceTypeEnum.AbsentReason, AppResources.absentReason3);
            siteReferenceDAL.SaveReference((int)ReferenceTypeEnum.AbsentReason, AppResources.absentReason4);
        }

        public int Save(ReferenceTypeEnum type, string reference)
        {
            return siteReferenceDAL.SaveReference((int)type, reference);
        }

    }
}
