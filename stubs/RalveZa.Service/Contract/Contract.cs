// Stand-in for the RalveZa service contract (RalveZa.Contract, .Common, .Fault, .Settings), written from RalveZa.UI's callers.
namespace RalveZa.Contract
{
    using System;

    /// <summary>
    /// Identifies the client that opens a contract.
    /// </summary>
    public class ClientInfo
    {
        public ClientInfo(string clientName, Version version)
        {
            ClientName = clientName;
            Version = version;
        }

        public string ClientName { get; }

        public Version Version { get; }
    }

    /// <summary>
    /// A value as the service shows it; <see cref="Invariant"/> is the culture-free value.
    /// </summary>
    public class DisplayableValue<T>
    {
        public DisplayableValue(T invariant)
        {
            Invariant = invariant;
        }

        public T Invariant { get; }

        public override string ToString() => Convert.ToString(Invariant);
    }

    /// <summary>
    /// Outcome of a change asked of the service.
    /// </summary>
    public abstract class Result
    {
    }

    public class SuccessChangeResult : Result
    {
        public SuccessChangeResult(Settings.ValueSetState state)
        {
            State = state;
        }

        public Settings.ValueSetState State { get; }
    }

    public class CancelChangeResult : Result
    {
    }

    public class FailResult : Result
    {
        public FailResult(FailCode code, DisplayableValue<string> message)
        {
            Code = code;
            Message = message;
        }

        public FailCode Code { get; }

        public DisplayableValue<string> Message { get; }
    }

    public enum FailCode
    {
        ToastServicesNotRunning,
        NotFound,
        Locked,
        InvalidValue
    }

    /// <summary>
    /// Every contract also answers the state of the plug-in behind it.
    /// </summary>
    public interface IContract
    {
        PluginStateInfo GetPluginState();
    }

    public enum PluginState
    {
        Enabled,
        EnabledButDependencyFailed
    }

    public class PluginStateInfo
    {
        public PluginState State { get; set; }

        public override string ToString() => State.ToString();
    }

    public class DependencyFailurePluginStateInfo : PluginStateInfo
    {
        public Common.DependencyFailCode FailCode { get; set; }

        public override string ToString() => $"{State} ({FailCode})";
    }
}

namespace RalveZa.Contract.Common
{
    public enum DependencyFailCode
    {
        CodecNeedsDriverPackage,
        DynamicCharge_LclBatteryFailure,
        DynamicCharge_CustomChargeModeAlreadySetFailure,
        DynamicCharge_StandardChargingModeFailure
    }
}

namespace RalveZa.Contract.Fault
{
    /// <summary>
    /// Detail of the fault raised when a setting's plug-in has a failed dependency.
    /// </summary>
    public class DependencyFailurePluginStateDetail
    {
        public Common.DependencyFailCode FailCode { get; set; }

        public PluginState State { get; set; }
    }
}

namespace RalveZa.Contract.Settings
{
    using System;
    using System.Collections.Generic;

    public interface ISettings
    {
        object GetValue(SettingsName name);

        Result SetValue(SettingsName name, object value);

        SettingsItem GetItem(SettingsName name);

        IList<SettingsItem> GetItemList(string pattern);
    }

    /// <summary>
    /// Dotted setting name "IContract.Name[.Sub...]"; <see cref="Invariant"/> holds its segments.
    /// </summary>
    public class SettingsName
    {
        public SettingsName(string name)
        {
            Name = name;
            Invariant = name.Split('.');
        }

        public string Name { get; }

        public string[] Invariant { get; }

        public static explicit operator SettingsName(string name) => new SettingsName(name);

        public override string ToString() => Name;
    }

    public class SettingsMetadata
    {
        public bool IsLocked { get; set; }
    }

    public class SettingsItem
    {
        public SettingsName Name { get; set; }

        public DisplayableValue<object> Value { get; set; }

        public SettingsMetadata Metadata { get; set; }
    }

    public enum ValueSetState
    {
        Applied,
        RebootRequired
    }

    public static class SettingsChangeResult
    {
        public static Result Success(ValueSetState state = ValueSetState.Applied) => new SuccessChangeResult(state);

        public static Result Fail(FailCode code, DisplayableValue<string> message) => new FailResult(code, message);
    }

    public static class SettingsChangeResultEx
    {
        public static bool IsSucceeded(this Result result) => result is SuccessChangeResult;

        public static bool IsSucceeded(this Result result, out ValueSetState state)
        {
            state = (result as SuccessChangeResult)?.State ?? ValueSetState.Applied;
            return result is SuccessChangeResult;
        }
    }
}
