using Xunit;

namespace Tests
{
    public class Smoke : AppTest
    {
        [Fact]
        public void J2_Write()
        {
            Do("tap textarea", "select 0 326", "type Hello world");
            Assert.Contains("<p dir=\"ltr\">Hello world", Program.Html());
        }
    }
}
