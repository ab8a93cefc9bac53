/*
 * One stats row: integer row, measure and store IDs and show order, plus measure type, text and
 * value, image URL, store name, name, and sdate and edate, all as strings.
 */
namespace ALNERA.Services
{    
    public class StatusModel
    {        
        public int Id { get; set; }
        public int measureid { get; set; }
        public string measuretype { get; set; }
        public string measuretext { get; set; }
        public string imageurl { get; set; }
        public int storeid { get; set; }
        public string storename { get; set; }
        public int showorder { get; set; }
        public string sdate { get; set; }
        public string edate { get; set; }
        public string name { get; set; }
        public string measurevalue { get; set; }
    }
}
