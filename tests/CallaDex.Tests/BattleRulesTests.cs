using Xunit;

namespace CallaDex.Tests
{
    public class PlaceholderTests
    {
    }
}
