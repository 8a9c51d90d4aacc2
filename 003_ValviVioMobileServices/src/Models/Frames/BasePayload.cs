namespace ValviVio.Mobile.Services.Models.Frames
{
    /// <summary>
    /// Payload of a frame; subclasses produce its byte form through GeneratePayload.
    /// </summary>
    public abstract class BasePayload
    {
        public abstract byte[] GeneratePayload();
        protected BasePayload()
        {
            
        }

        protected BasePayload(byte[] payloadBytes)
        {
            
        }
    }
}
