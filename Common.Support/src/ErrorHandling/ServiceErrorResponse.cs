/*
 * Holds the fields of a service error body; the parameterless constructor and public setters let
 * JSON deserialization fill it.
 */
using System;

namespace Common.Support.ErrorHandling
{
    public class ServiceErrorResponse
    {
        public ServiceErrorResponse()
        {
        }

        public string Message { get; set; }
        public string Request { get; set; }
        public string Trace { get; set; }
        public string MachineName { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
