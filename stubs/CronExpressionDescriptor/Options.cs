// Stand-in for CronExpressionDescriptor's Options: whether GetDescription throws on an expression it cannot parse.
namespace CronExpressionDescriptor;

public class Options
{
    public bool ThrowExceptionOnParseError { get; set; } = true;
}
