/*
 * One named preference with an integer ShowOrder for its position.
 */
namespace ALNERA.Services
{
    public class PreferenceName
    {
        public int ShowOrder { get; set; }
        public string Name { get; set; }
    }
}
