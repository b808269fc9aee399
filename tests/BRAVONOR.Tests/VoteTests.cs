using Xunit;

namespace BRAVONOR.Tests
{
    public class VoteTests
    {
        [Fact]
        public void VoteAnswers200()
        {
            var r = Web.Get("vote.aspx", "vote=1&note=ok&guest_id=v1&kfname=a1");
            Assert.True(r.Status == 200, r.ToString());
        }
    }
}
