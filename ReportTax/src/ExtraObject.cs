/*
 * Holds four integer values for particular rows and columns of VAT forms; every value starts at
 * zero when an instance is constructed.
 */
namespace ReportTax
{
    internal class ExtraObject
    {
        public int vatFormFixedAssetsRow1Col1 { get; set; }
        public int vatFormFixedAssetsRow1Col2 { get; set; }
        public int vatForm4Row1Col2 { get; set; }
        public int vatForm2Row15Col1 { get; set; }

        public ExtraObject()
        {
            vatFormFixedAssetsRow1Col1 = 0;
            vatFormFixedAssetsRow1Col2 = 0;
            vatForm4Row1Col2 = 0;
            vatForm2Row15Col1 = 0;
        }
    }
}
