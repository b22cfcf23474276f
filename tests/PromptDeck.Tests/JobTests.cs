using Xunit;

// One test a job of shared/PROJECT.md, through a shown MainForm.
public class JobTests
{
    [Fact]
    public void SelfTest_ReturnsZero()
    {
        object rc = typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-selftest" } });
        Assert.Equal(0, rc);
    }
}
