/*
 * Outcome of a segment-image request; the string fields start empty rather than null, and Success
 * starts false.
 */
namespace Torlador.Melbetro.SAAS.Entities
{
    public class RequestSegmentImageRespone
    {
        public bool Success { get; set; }

        public string Message { get; set; } = "";

        public string NewImageUrl { get; set; } = "";

        public string ResponeStatus { get; set; } = "";

        public string RequestId { get; set; } = "";
    }
}
