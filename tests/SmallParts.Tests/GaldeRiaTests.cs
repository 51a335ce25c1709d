using System;
using GaldeRia;
using Microsoft.Win32;
using Xunit;

namespace SmallParts.Tests
{
    public class GaldeRiaTests
    {
        [Fact]
        public void DailyEventGivesTheUserOneIdAndKeepsIt()
        {
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var key = root.CreateSubKey(@"Software\Evritra\Customer Feedback"))
            {
                var before = key.GetValue("UserID");
                key.DeleteValue("UserID", false);
                try
                {
                    new CloudRequestResponder().RespondToDailyEventAsync().Wait();
                    var id = key.GetValue("UserID") as string;
                    Assert.True(Guid.TryParse(id, out _));

                    new CloudRequestResponder().RespondToDailyEventAsync().Wait();
                    Assert.Equal(id, key.GetValue("UserID"));
                }
                finally
                {
                    if (before != null)
                    {
                        key.SetValue("UserID", before);
                    }
                }
            }
        }
    }
}
