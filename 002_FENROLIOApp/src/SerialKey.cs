/*
 * Holds a serial key string with the ServiceDetails status fields, through an explicit empty
 * constructor.
 */
namespace ALNERA.Services
{
    public class SerialKey : ServiceDetails
    {
        public SerialKey() { }
        public string SerialKeyValue { get; set; }
    }
}
