/*
 * Runs the copied config tool in one workspace and checks the single endpoint address it writes. A
 * server address with a pdlice path gives the /SPLMService address and stores the path as
 * pdlicelocation, -iis switches to the .svc address, and a plain call switches back.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace FlexReport.Tests
{
    public class ConfigToolTests
    {
        [Fact]
        public void ToolPointsTheClientAtItsServerAndSwitchesToIISAndBack()
        {
            using (Workspace workspace = new Workspace())
            {
                // Single fails the test when the config holds no endpoint or more than one.
                string Address() => XElement.Load(workspace.Config).Descendants("endpoint").Single().Attribute("address").Value;

                Assert.Equal("True", workspace.RunConfigTool("127.0.0.1:8731 /opt/splm/pdlice"));
                Assert.Equal("http://127.0.0.1:8731/SPLMService", Address());
                Assert.Equal("/opt/splm/pdlice", workspace.GetValue(Workspace.ClientKey, "pdlicelocation"));

                Assert.Equal("True", workspace.RunConfigTool("-iis 127.0.0.1:8731"));
                Assert.Equal("http://127.0.0.1:8731/RalnoLinService/SPLMService.svc", Address());

                Assert.Equal("True", workspace.RunConfigTool("127.0.0.1:8731 /opt/splm/pdlice"));
                Assert.Equal("http://127.0.0.1:8731/SPLMService", Address());
            }
        }
    }
}
