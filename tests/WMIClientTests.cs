/*
 * Checks that GetData serializes every instance of a class as JSON keyed by the class name, and
 * that a second Dispose does not throw while a later GetData does.
 */
using System;
using Xunit;

namespace WMIClient.Tests
{
    public class WMIClientTests
    {
        [Fact]
        public void GetDataReturnsEveryInstanceOfTheClass()
        {
            using var client = new WMIClient();
            Assert.Equal("{\"Disk\":[{\"Name\":\"Disk 0\",\"Size\":512,\"Serial\":null,\"Volumes\":[\"C\",\"D\"]},"
                + "{\"Name\":\"Disk 1\",\"Size\":2000,\"Serial\":null,\"Volumes\":[]}]}", client.GetData("Disk"));
            // A class with no instances gives an empty array rather than an error.
            Assert.Equal("{\"Volume\":[]}", client.GetData("Volume"));
        }

        [Fact]
        public void DisposeReleasesTheSessionOnce()
        {
            var client = new WMIClient();
            client.GetData("Volume");
            client.Dispose();
            client.Dispose();
            Assert.Throws<ObjectDisposedException>(() => client.GetData("Volume"));
        }
    }
}
