/*
 * Pairs a first and last page number and prints them joined by a hyphen, as in ABC001-ABC005.
 */
namespace RangeConverter
{
    class BatesRange
    {
        public BatesNumber BegDoc { get; set; }
        public BatesNumber EndDoc { get; set; }

        public override string ToString()
        {
            return BegDoc.ToString() + "-" + EndDoc.ToString();
        }

        public BatesRange(BatesNumber BegDocNo, BatesNumber EndDocNo)
        {
            BegDoc = BegDocNo;
            EndDoc = EndDocNo;
        }
    }
}
