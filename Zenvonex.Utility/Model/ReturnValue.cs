/*
 * Result holder: success flag, value, index text (empty by default), error message.
 */
namespace Zenvonex.Utility.Model
{
    public class ReturnValue
    {
        public string indexValue { get; set; } = "";
        public bool isSuccess { get; set; }
        public string rValue { get; set; }
        public string ErrorMessage { get; set; }
    }
}
