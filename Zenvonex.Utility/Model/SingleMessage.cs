namespace Zenvonex.Utility.Model
{
    /// <summary>One message read from the SIM; a part of a multi-part message carries its concatenation header.</summary>
    public class SingleMessage
    {
        public string Index { get; set; }
        public string Message { get; set; }
        public string Sender { get; set; }
        public string Date { get; set; }
        public int Status { get; set; }
        public bool IsPartMessage { get; set; }
        public int RefNumber { get; set; }
        public int PartNo { get; set; }
        public int TotalPart { get; set; }
        public int ReadStatus { get; set; }
    }
}
