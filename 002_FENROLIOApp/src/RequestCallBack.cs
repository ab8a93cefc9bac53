/*
 * Holds ID, email, subject, language ID and client, all as strings, plus the ServiceDetails status
 * fields.
 */
namespace ALNERA.Services
{
    public class RequestCallBack : ServiceDetails
    {
        public string ID { get; set; }
        public string Email { get; set; }
        public string Subject { get; set; }
        public string LanguageID { get; set; }
        public string Client { get; set; }
    }
}
