// Calls in this file keep Logger.Debug, as a build with ENABLE_LOGS defined does.
#define ENABLE_LOGS
using System;
using System.IO;
using Xunit;

public class LoggerTests
{
    [Fact]
    public void DebugPrintsOnlyWhereEnableLogsIsDefined()
    {
        var l_Console = Console.Out;
        var l_Output = new StringWriter();
        Console.SetOut(l_Output);
        try
        {
            Logger.Debug("logs are on");
            // The scripts are built without ENABLE_LOGS: Start's message is left out.
            new Session().Dispose();
        }
        finally
        {
            Console.SetOut(l_Console);
        }
        Assert.Contains("logs are on", l_Output.ToString());
        Assert.DoesNotContain("Starting Websocket server", l_Output.ToString());
    }
}
