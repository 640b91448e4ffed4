#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GameCore.Net.Rest.Server {

  /// <summary>Holder for reflection information generated from serverProtocol.proto</summary>
  public static class ServerProtocolReflection {

    #region Descriptor
    /// <summary>
    /// Assigned only in the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// No setter is exposed, so every caller shares the one FileDescriptor built in the static
    /// constructor. It is already populated by the time this getter returns.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// The static constructor runs once, before the first access to Descriptor. If decoding or
    /// building the descriptor throws here, the runtime wraps it in a TypeInitializationException.
    /// Every later access to this class then rethrows, so a schema error surfaces on the first
    /// message lookup, not at startup.
    /// </summary>
    static ServerProtocolReflection() {
      // The pieces are joined in order and decoded as one Base64 block. Convert.FromBase64String
      // throws FormatException on a bad length or character. A changed character that still
      // decodes yields different descriptor bytes, which FromGeneratedCode may reject or
      // cross-link into the wrong fields. The pieces must be kept whole and in sequence and
      // replaced as a set together with the type list below, never edited by hand.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRzZXJ2ZXJQcm90b2NvbC5wcm90bxIkY29tLnNreXRlYy5nYW1lcy5ob3Jy",
            "b3IucHJvdG8uc2VydmVyImIKEFJlcXVlc3RDb250YWluZXISDQoFdG9rZW4Y",
            "ASABKAkSDwoHdmVyc2lvbhgCIAEoCRINCgVidWlsZBgDIAEoCRIRCglyZXF1",
            "ZXN0SWQYBCABKA0SDAoEZGF0YRgFIAEoDCJHChFSZXNwb25zZUNvbnRhaW5l",
            "chIMCgRkYXRhGAEgASgMEhEKCWVycm9yQ29kZRgCIAEoBRIRCgllcnJvckRh",
            "dGEYAyABKAkiwQgKBEdhbWUaCwoJR2V0Q29uZmlnGhwKC0dldFVzZXJJbmZv",
            "Eg0KBXRva2VuGAEgASgJGqkBCgpTdGFydE1hdGNoEg0KBW1hcElkGAEgASgF",
            "ElkKCmNoYXJhY3RlcnMYAiADKAsyRS5jb20uc2t5dGVjLmdhbWVzLmhvcnJv",
            "ci5wcm90by5zZXJ2ZXIuR2FtZS5TdGFydE1hdGNoLkNoYXJhY3RlcnNFbnRy",
            "eRoxCg9DaGFyYWN0ZXJzRW50cnkSCwoDa2V5GAEgASgDEg0KBXZhbHVlGAIg",
            "ASgFOgI4ARo5CgdVc2VJdGVtEg4KBnVzZXJJZBgBIAEoAxIOCgZjaGFySWQY",
            "AiABKAUSDgoGaXRlbUlkGAMgASgFGv8CCgZSZXN1bHQSDwoHbWF0Y2hJZBgB",
            "IAEoAxJOCgdyZXN1bHRzGAIgAygLMj0uY29tLnNreXRlYy5nYW1lcy5ob3Jy",
            "b3IucHJvdG8uc2VydmVyLkdhbWUuUmVzdWx0Lk1hdGNoUmVzdWx0GpMCCgtN",
            "YXRjaFJlc3VsdBIOCgZ1c2VySWQYASABKAMSDgoGY2hhcklkGAIgASgFEgsK",
            "A3dpbhgDIAEoCBIMCgRnb2xkGAQgASgFEg4KBnNpbHZlchgFIAEoBRJXCgVz",
            "dGF0cxgGIAMoCzJILmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNl",
            "cnZlci5HYW1lLlJlc3VsdC5NYXRjaFJlc3VsdC5TdGF0c0VudHJ5Eg0KBWZv",
            "cmNlGAcgASgIEgwKBHF1aXQYCCABKAgSFQoNYm9udXNQZXJjZW50cxgJIAEo",
            "BRosCgpTdGF0c0VudHJ5EgsKA2tleRgBIAEoBRINCgV2YWx1ZRgCIAEoBToC",
            "OAEadAoKTWF0Y2hTdGF0cxIPCgdtYXRjaElkGAEgASgDEhEKCXN1cnZMZXZl",
            "bBgCIAEoAhIQCghtYW5MZXZlbBgDIAEoBRINCgVhbGl2ZRgEIAEoBRIQCghz",
            "dXJ2TGVmdBgFIAEoBRIPCgdtYW5MZWZ0GAYgASgFGoEBCgVTdGF0cxJKCgVz",
            "dGF0cxgBIAMoCzI7LmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNl",
            "cnZlci5HYW1lLlN0YXRzLlN0YXRzRW50cnkaLAoKU3RhdHNFbnRyeRILCgNr",
            "ZXkYASABKAUSDQoFdmFsdWUYAiABKAU6AjgBIqoBCgRTdGF0EgoKBk5vU3Rh",
            "dBAAEhIKDkN1cnJlbnRQbGF5ZXJzEAESEAoMQ3VycmVudFJvb21zEAISEgoO",
            "TWFuaWFjc0luTG9iYnkQAxIUChBTdXJ2aXZvcnNJbkxvYmJ5EAQSDgoKQWN0",
            "aXZlQm90cxAFEhMKD0FjdGl2ZUJvdHNSb29tcxAGEg4KCkJvdExlYXZlcnMQ",
            "BxIRCg1OZXdiaWVQbGF5ZXJzEAgiHQoKU3RhdGVNYXRjaBIPCgdtYXRjaElk",
            "GAEgASgDIrkDCglTdGF0ZVVzZXISCgoCaWQYASABKAMSDAoEZ29sZBgCIAEo",
            "BRJTCgpjaGFyYWN0ZXJzGAMgAygLMj8uY29tLnNreXRlYy5nYW1lcy5ob3Jy",
            "b3IucHJvdG8uc2VydmVyLlN0YXRlVXNlci5DaGFyYWN0ZXJzRW50cnkSDgoG",
            "bmV3YmllGAQgASgIEhIKCmJhbm5lZFRpbGwYBiABKAMSDAoEbmFtZRgHIAEo",
            "CRJTCgppdGVtTGV2ZWxzGAggAygLMj8uY29tLnNreXRlYy5nYW1lcy5ob3Jy",
            "b3IucHJvdG8uc2VydmVyLlN0YXRlVXNlci5JdGVtTGV2ZWxzRW50cnkSGgoS",
            "ZGFpbHlHb2xkQXZhaWxhYmxlGAkgASgFGmcKD0NoYXJhY3RlcnNFbnRyeRIL",
            "CgNrZXkYASABKAUSQwoFdmFsdWUYAiABKAsyNC5jb20uc2t5dGVjLmdhbWVz",
            "LmhvcnJvci5wcm90by5zZXJ2ZXIuU3RhdGVDaGFyYWN0ZXI6AjgBGjEKD0l0",
            "ZW1MZXZlbHNFbnRyeRILCgNrZXkYASABKAUSDQoFdmFsdWUYAiABKAU6AjgB",
            "Ip4BCg5TdGF0ZUNoYXJhY3RlchIKCgJpZBgBIAEoBRINCgVsZXZlbBgDIAEo",
            "BRIOCgZsZWFndWUYBCABKAUSEgoKc2tpbGxMZXZlbBgFIAEoBRI+CgVpdGVt",
            "cxgGIAMoCzIvLmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZl",
            "ci5TdGF0ZUl0ZW0SDQoFc2xvdHMYByABKAUiOQoJU3RhdGVJdGVtEgoKAmlk",
            "GAEgASgFEg0KBWNvdW50GAIgASgFEhEKCXVubGltaXRlZBgDIAEoCCKbGgoK",
            "R2FtZUNvbmZpZxJWCgtjb21tb25Qcm9wcxgBIAMoCzJBLmNvbS5za3l0ZWMu",
            "Z2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmlnLkNvbW1vblBy",
            "b3BzRW50cnkSSgoFaXRlbXMYAiADKAsyOy5jb20uc2t5dGVjLmdhbWVzLmhv",
            "cnJvci5wcm90by5zZXJ2ZXIuR2FtZUNvbmZpZy5JdGVtc0VudHJ5ElIKCWFi",
            "aWxpdGllcxgDIAMoCzI/LmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3Rv",
            "LnNlcnZlci5HYW1lQ29uZmlnLkFiaWxpdGllc0VudHJ5ElQKCmNoYXJhY3Rl",
            "cnMYBCADKAsyQC5jb20uc2t5dGVjLmdhbWVzLmhvcnJvci5wcm90by5zZXJ2",
            "ZXIuR2FtZUNvbmZpZy5DaGFyYWN0ZXJzRW50cnkSTgoHbGVhZ3VlcxgFIAMo",
            "CzI9LmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1l",
            "Q29uZmlnLkxlYWd1ZXNFbnRyeRJQCghzdGF0c0V4cBgGIAMoCzI+LmNvbS5z",
            "a3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmlnLlN0",
            "YXRzRXhwRW50cnkSZgoTY2hhcmFjdGVyQXR0cmlidXRlcxgHIAMoCzJJLmNv",
            "bS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmln",
            "LkNoYXJhY3RlckF0dHJpYnV0ZXNFbnRyeRJmChNjaGFyYWN0ZXJQcm9wZXJ0",
            "aWVzGAggAygLMkkuY29tLnNreXRlYy5nYW1lcy5ob3Jyb3IucHJvdG8uc2Vy",
            "dmVyLkdhbWVDb25maWcuQ2hhcmFjdGVyUHJvcGVydGllc0VudHJ5GjIKEENv",
            "bW1vblByb3BzRW50cnkSCwoDa2V5GAEgASgFEg0KBXZhbHVlGAIgASgFOgI4",
            "ARpjCgpJdGVtc0VudHJ5EgsKA2tleRgBIAEoBRJECgV2YWx1ZRgCIAEoCzI1",
            "LmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29u",
            "ZmlnLkl0ZW06AjgBGm4KDkFiaWxpdGllc0VudHJ5EgsKA2tleRgBIAEoBRJL",
            "CgV2YWx1ZRgCIAEoCzI8LmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3Rv",
            "LnNlcnZlci5HYW1lQ29uZmlnLkFiaWxpdHlJbmZvOgI4ARptCg9DaGFyYWN0",
            "ZXJzRW50cnkSCwoDa2V5GAEgASgFEkkKBXZhbHVlGAIgASgLMjouY29tLnNr",
            "eXRlYy5nYW1lcy5ob3Jyb3IucHJvdG8uc2VydmVyLkdhbWVDb25maWcuQ2hh",
            "cmFjdGVyOgI4ARpnCgxMZWFndWVzRW50cnkSCwoDa2V5GAEgASgFEkYKBXZh",
            "bHVlGAIgASgLMjcuY29tLnNreXRlYy5nYW1lcy5ob3Jyb3IucHJvdG8uc2Vy",
            "dmVyLkdhbWVDb25maWcuTGVhZ3VlOgI4ARppCg1TdGF0c0V4cEVudHJ5EgsK",
            "A2tleRgBIAEoBRJHCgV2YWx1ZRgCIAEoCzI4LmNvbS5za3l0ZWMuZ2FtZXMu",
            "aG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmlnLlN0YXRFeHA6AjgBGn8K",
            "GENoYXJhY3RlckF0dHJpYnV0ZXNFbnRyeRILCgNrZXkYASABKAUSUgoFdmFs",
            "dWUYAiABKAsyQy5jb20uc2t5dGVjLmdhbWVzLmhvcnJvci5wcm90by5zZXJ2",
            "ZXIuR2FtZUNvbmZpZy5DaGFyYWN0ZXJBdHRyaWJ1dGU6AjgBGn4KGENoYXJh",
            "Y3RlclByb3BlcnRpZXNFbnRyeRILCgNrZXkYASABKAUSUQoFdmFsdWUYAiAB",
            "KAsyQi5jb20uc2t5dGVjLmdhbWVzLmhvcnJvci5wcm90by5zZXJ2ZXIuR2Ft",
            "ZUNvbmZpZy5DaGFyYWN0ZXJQcm9wZXJ0eToCOAEa2wIKBEl0ZW0SDAoEbmFt",
            "ZRgBIAEoCRITCgt1bmxvY2tMZXZlbBgCIAEoBRIUCgxjcmVhdGlvblRpbWUY",
            "AyABKAUSDgoGd2VpZ2h0GAQgASgFElEKBmxldmVscxgFIAMoCzJBLmNvbS5z",
            "a3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmlnLkl0",
            "ZW0uTGV2ZWxzRW50cnkSTAoEcm9sZRgGIAEoDjI+LmNvbS5za3l0ZWMuZ2Ft",
            "ZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmlnLkNoYXJhY3RlclJv",
            "bGUaaQoLTGV2ZWxzRW50cnkSCwoDa2V5GAEgASgFEkkKBXZhbHVlGAIgASgL",
            "MjouY29tLnNreXRlYy5nYW1lcy5ob3Jyb3IucHJvdG8uc2VydmVyLkdhbWVD",
            "b25maWcuSXRlbUxldmVsOgI4ARpPCglJdGVtTGV2ZWwSEAoIZHVyYXRpb24Y",
            "ASABKAISEAoIY29vbGRvd24YAiABKAISDgoGcGFyYW0xGAMgASgCEg4KBnBh",
            "cmFtMhgEIAEoAhppCgtBYmlsaXR5SW5mbxIMCgRuYW1lGAEgASgJEkwKBHJv",
            "bGUYAiABKA4yPi5jb20uc2t5dGVjLmdhbWVzLmhvcnJvci5wcm90by5zZXJ2",
            "ZXIuR2FtZUNvbmZpZy5DaGFyYWN0ZXJSb2xlGlgKBkxlYWd1ZRIOCgZyYXRp",
            "bmcYASABKAUSDgoGaW5jRXhwGAIgASgFEg8KB2luYzJFeHAYAyABKAUSDgoG",
            "ZGVjRXhwGAQgASgFEg0KBWJvbnVzGAUgASgFGqAHCglDaGFyYWN0ZXISTAoE",
            "cm9sZRgBIAEoDjI+LmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNl",
            "cnZlci5HYW1lQ29uZmlnLkNoYXJhY3RlclJvbGUSaAoPYmFzaWNQcm9wZXJ0",
            "aWVzGAIgAygLMk8uY29tLnNreXRlYy5nYW1lcy5ob3Jyb3IucHJvdG8uc2Vy",
            "dmVyLkdhbWVDb25maWcuQ2hhcmFjdGVyLkJhc2ljUHJvcGVydGllc0VudHJ5",
            "ElYKBmxldmVscxgDIAMoCzJGLmNvbS5za3l0ZWMuZ2FtZXMuaG9ycm9yLnBy",
            "b3RvLnNlcnZlci5HYW1lQ29uZmlnLkNoYXJhY3Rlci5MZXZlbHNFbnRyeRJW",
            "CgZza2lsbHMYBCADKAsyRi5jb20uc2t5dGVjLmdhbWVzLmhvcnJvci5wcm90",
            "by5zZXJ2ZXIuR2FtZUNvbmZpZy5DaGFyYWN0ZXIuU2tpbGxzRW50cnkaNgoU",
            "QmFzaWNQcm9wZXJ0aWVzRW50cnkSCwoDa2V5GAEgASgFEg0KBXZhbHVlGAIg",
            "ASgCOgI4ARp4CgtMZXZlbHNFbnRyeRILCgNrZXkYASABKAUSWAoFdmFsdWUY",
            "AiABKAsySS5jb20uc2t5dGVjLmdhbWVzLmhvcnJvci5wcm90by5zZXJ2ZXIu",
            "R2FtZUNvbmZpZy5DaGFyYWN0ZXIuQ2hhcmFjdGVyTGV2ZWw6AjgBGngKC1Nr",
            "aWxsc0VudHJ5EgsKA2tleRgBIAEoBRJYCgV2YWx1ZRgCIAEoCzJJLmNvbS5z",
            "a3l0ZWMuZ2FtZXMuaG9ycm9yLnByb3RvLnNlcnZlci5HYW1lQ29uZmlnLkNo",
            "YXJhY3Rlci5DaGFyYWN0ZXJTa2lsbDoCOAEasgEKDkNoYXJhY3RlckxldmVs",
            "Em0KCmF0dHJpYnV0ZXMYASADKAsyWS5jb20uc2t5dGVjLmdhbWVzLmhvcnJv",
            "ci5wcm90by5zZXJ2ZXIuR2FtZUNvbmZpZy5DaGFyYWN0ZXIuQ2hhcmFjdGVy",
            "TGV2ZWwuQXR0cmlidXRlc0VudHJ5GjEKD0F0dHJpYnV0ZXNFbnRyeRILCgNr",
            "ZXkYASABKAUSDQoFdmFsdWUYAiABKAU6AjgBGkoKDkNoYXJhY3RlclNraWxs",
            "EgwKBHR5cGUYASABKAUSDwoHc3ViVHlwZRgCIAEoBRINCgV2YWx1ZRgDIAEo",
            "BRIKCgJpZBgEIAEoBRoiChJDaGFyYWN0ZXJBdHRyaWJ1dGUSDAoEbmFtZRgB",
            "IAEoCRplChFDaGFyYWN0ZXJQcm9wZXJ0eRIMCgRuYW1lGAEgASgJEgwKBGF0",
            "dHIYAiABKAUSDAoEY29lZhgDIAEoAhIMCgRjb3N0GAQgASgFEgsKA21pbhgF",
            "IAEoAhILCgNtYXgYBiABKAIaMwoHU3RhdEV4cBILCgNleHAYASABKAUSDAoE",
            "Z29sZBgCIAMoBRINCgVsaW1pdBgDIAEoBSIpCg1DaGFyYWN0ZXJSb2xlEgwK",
            "CFN1cnZpdm9yEAASCgoGTWFuaWFjEAFCG6oCGEdhbWVDb3JlLk5ldC5SZXN0",
            "LlNlcnZlcmIGcHJvdG8z"));
      // Each GeneratedClrTypeInfo must sit at the same position as the message it describes in the
      // descriptor bytes. The top-level order runs RequestContainer, ResponseContainer, Game,
      // StateMatch, StateUser, StateCharacter, StateItem, GameConfig. Reordering the entries, or
      // adding one without a matching message, binds a type to the wrong descriptor. The name
      // arrays follow the same rule: each name is looked up as a CLR property of that type, in
      // field order. So "Stats_" on Game.Stats must match the property exactly, not the field
      // name.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.RequestContainer), global::GameCore.Net.Rest.Server.RequestContainer.Parser, new[]{ "Token", "Version", "Build", "RequestId", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.ResponseContainer), global::GameCore.Net.Rest.Server.ResponseContainer.Parser, new[]{ "Data", "ErrorCode", "ErrorData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game), global::GameCore.Net.Rest.Server.Game.Parser, null, null, new[]{ typeof(global::GameCore.Net.Rest.Server.Game.Types.Stat) }, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.GetConfig), global::GameCore.Net.Rest.Server.Game.Types.GetConfig.Parser, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.GetUserInfo), global::GameCore.Net.Rest.Server.Game.Types.GetUserInfo.Parser, new[]{ "Token" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.StartMatch), global::GameCore.Net.Rest.Server.Game.Types.StartMatch.Parser, new[]{ "MapId", "Characters" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.UseItem), global::GameCore.Net.Rest.Server.Game.Types.UseItem.Parser, new[]{ "UserId", "CharId", "ItemId" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.Result), global::GameCore.Net.Rest.Server.Game.Types.Result.Parser, new[]{ "MatchId", "Results" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.Result.Types.MatchResult), global::GameCore.Net.Rest.Server.Game.Types.Result.Types.MatchResult.Parser, new[]{ "UserId", "CharId", "Win", "Gold", "Silver", "Stats", "Force", "Quit", "BonusPercents" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }) }),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.MatchStats), global::GameCore.Net.Rest.Server.Game.Types.MatchStats.Parser, new[]{ "MatchId", "SurvLevel", "ManLevel", "Alive", "SurvLeft", "ManLeft" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.Game.Types.Stats), global::GameCore.Net.Rest.Server.Game.Types.Stats.Parser, new[]{ "Stats_" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            }),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.StateMatch), global::GameCore.Net.Rest.Server.StateMatch.Parser, new[]{ "MatchId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.StateUser), global::GameCore.Net.Rest.Server.StateUser.Parser, new[]{ "Id", "Gold", "Characters", "Newbie", "BannedTill", "Name", "ItemLevels", "DailyGoldAvailable" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.StateCharacter), global::GameCore.Net.Rest.Server.StateCharacter.Parser, new[]{ "Id", "Level", "League", "SkillLevel", "Items", "Slots" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.StateItem), global::GameCore.Net.Rest.Server.StateItem.Parser, new[]{ "Id", "Count", "Unlimited" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig), global::GameCore.Net.Rest.Server.GameConfig.Parser, new[]{ "CommonProps", "Items", "Abilities", "Characters", "Leagues", "StatsExp", "CharacterAttributes", "CharacterProperties" }, null, new[]{ typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.CharacterRole) }, new pbr::GeneratedClrTypeInfo[] { null, null, null, null, null, null, null, null, new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.Item), global::GameCore.Net.Rest.Server.GameConfig.Types.Item.Parser, new[]{ "Name", "UnlockLevel", "CreationTime", "Weight", "Levels", "Role" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.ItemLevel), global::GameCore.Net.Rest.Server.GameConfig.Types.ItemLevel.Parser, new[]{ "Duration", "Cooldown", "Param1", "Param2" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.AbilityInfo), global::GameCore.Net.Rest.Server.GameConfig.Types.AbilityInfo.Parser, new[]{ "Name", "Role" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.League), global::GameCore.Net.Rest.Server.GameConfig.Types.League.Parser, new[]{ "Rating", "IncExp", "Inc2Exp", "DecExp", "Bonus" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.Character), global::GameCore.Net.Rest.Server.GameConfig.Types.Character.Parser, new[]{ "Role", "BasicProperties", "Levels", "Skills" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, null, null, new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.Character.Types.CharacterLevel), global::GameCore.Net.Rest.Server.GameConfig.Types.Character.Types.CharacterLevel.Parser, new[]{ "Attributes" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
                new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.Character.Types.CharacterSkill), global::GameCore.Net.Rest.Server.GameConfig.Types.Character.Types.CharacterSkill.Parser, new[]{ "Type", "SubType", "Value", "Id" }, null, null, null),
              }),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.CharacterAttribute), global::GameCore.Net.Rest.Server.GameConfig.Types.CharacterAttribute.Parser, new[]{ "Name" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.CharacterProperty), global::GameCore.Net.Rest.Server.GameConfig.Types.CharacterProperty.Parser, new[]{ "Name", "Attr", "Coef", "Cost", "Min", "Max" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::GameCore.Net.Rest.Server.GameConfig.Types.StatExp), global::GameCore.Net.Rest.Server.GameConfig.Types.StatExp.Parser, new[]{ "Exp", "Gold", "Limit" }, null, null, null),
            })
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
