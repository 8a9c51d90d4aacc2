/*
 * Builds a reference string from two optional payload bytes, for example 12 and 5 give 12-5.
 */
namespace ValviVio.Mobile.Services.Models.Frames.CP
{
    public static class CPReferenceHelper
    {
        public static string GetReference(CPPayload payload)
        {
            return NullableByteToString(payload.ParameterValue1) + "-" + NullableByteToString(payload.ParameterValue2);
        }


        /// <summary>
        /// A missing byte becomes an empty string, so with only the second byte, 7, the result is
        /// -7.
        /// </summary>
        private static string NullableByteToString(this byte? nullableByte)
        {
            if(nullableByte.HasValue)
            {
                return nullableByte.Value.ToString();
            }
            return string.Empty;
        }
    }
}
