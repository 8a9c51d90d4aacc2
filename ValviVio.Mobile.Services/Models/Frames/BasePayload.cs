namespace ValviVio.Mobile.Services.Models.Frames
{
    /// <summary>
    /// Payload of a frame; subclasses produce its byte form through GeneratePayload.
    /// </summary>
    public abstract class BasePayload
    {
        public abstract byte[] GeneratePayload();

        /// <summary>
        /// True when the device answered with an error instead of a value.
        /// </summary>
        public virtual bool IsError() => false;
        protected BasePayload()
        {
            
        }

        protected BasePayload(byte[] payloadBytes)
        {
            
        }
    }
}
