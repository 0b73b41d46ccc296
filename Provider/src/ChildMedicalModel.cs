/*
 * Holds, with no logic, one medical entry for a child: name, symptoms, severity, description,
 * medication, treatment and doctor text, plus ids, a key, an update-time string and an active
 * flag.
 */
namespace Provider
{
    public class ChildMedicalModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public int ChildId { get; set; }
        public string Name { get; set; }
        public string Symptoms { get; set; }
        public string Severity { get; set; }
        public string Description { get; set; }
        public string MedicationDesc { get; set; }
        public string TreatmentDesc { get; set; }
        public string DoctorName { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
