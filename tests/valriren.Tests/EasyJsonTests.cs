/*
 * Checks EasyJson both ways, as the game uses it. A game-server command is written without its
 * RelativeURL and CommandName members, then read back with its nested team and Vector2 route
 * unchanged. A class-level options attribute turns on indented output and PascalCase member names,
 * and reading maps those names back to the camelCase field.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren.GameServer;
using Xunit;
using ZenneRex.EasyJson;

namespace valriren.Tests
{
    /// <summary>
    /// ZenneRex.EasyJson's rules as the game-server client and the game use them.
    /// </summary>
    public class EasyJsonTests
    {
        /// <summary>
        /// With both options, the output has two-space indented lines and customCircleRadius is
        /// written as CustomCircleRadius, as the expected string below shows.
        /// </summary>
        [EasyJsonOptions(EasyJsonOption.PrettyPrint | EasyJsonOption.MapMemberNamesUsingPascalCase)]
        public class OptionsData
        {
            public float customCircleRadius;
        }

        [Fact]
        public void Command_IsWrittenWithoutExcludedMembers_AndReadBack()
        {
            var request = new ChangeOutpostTeamRequest
            {
                baseId = 1,
                team = new GameServer.Models.OutpostTeam { id = 7, route = new List<Vector2> { new Vector2(1f, 2f) } },
            };

            string json = EasyJson.ToJson(request);

            Assert.DoesNotContain("RelativeURL", json);
            Assert.DoesNotContain("CommandName", json);
            // A Vector2 is written as an object of its x and y fields, and whole floats keep a
            // trailing .0.
            Assert.Contains("\"route\":[{\"x\":1.0,\"y\":2.0}]", json);
            ChangeOutpostTeamRequest back = json.ToObject<ChangeOutpostTeamRequest>();
            Assert.Equal(1, back.baseId);
            Assert.Equal(7, back.team.id);
            Assert.Equal(new Vector2(1f, 2f), back.team.route[0]);
        }

        [Fact]
        public void Options_PrettyPrintAndPascalCaseNames()
        {
            string json = EasyJson.ToJson(new OptionsData { customCircleRadius = 100f });

            // Replacing \r\n lets the comparison hold whether the writer ends lines with \r\n or
            // with \n.
            Assert.Equal("{\n  \"CustomCircleRadius\": 100.0\n}", json.Replace("\r\n", "\n"));
            Assert.Equal(100f, json.ToObject<OptionsData>().customCircleRadius);
        }
    }
}
