/*
 * Exception type carrying only a message, for failed product identification.
 */
using System;

namespace ValviVio.Mobile.Services.CustomExceptions
{
    public class ProductIdentificationFailedException : Exception
    {
        public ProductIdentificationFailedException(string message) : base(message)
        {

        }
    }
}
