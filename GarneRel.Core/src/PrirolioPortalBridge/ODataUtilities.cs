/*
 * Declares client-side enums that mirror enums exposed by an OData service. Each
 * OriginalNameAttribute records the name the service uses for a type or member, and
 * Microsoft.OData.Client consults it when reading and writing enum values; every name here matches
 * its C# name. The PrirolioPortalBridge block holds only using directives, which apply inside that
 * block alone, so it adds no types. Attributes are written with global:: because a namespace
 * ending in System is declared below, and a bare System inside
 * ConfigMgr.TickerClient.ServiceClients would bind to it instead of the framework namespace.
 */
using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums;
using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier;
using ConfigMgr.TickerClient.ServiceClients.System;
using System;
using System.Runtime.Serialization.Json;



namespace PrirolioPortalBridge
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums;
    using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier;
    using Microsoft.OData.Client;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using Microsoft.OData.Edm;
    using Microsoft.OData.Edm.Library;
    using ConfigMgr.TickerClient.ServiceClients.System;
}

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums
{
    /// <summary>
    /// Members carry explicit values, so reordering them keeps their numbers; None is 0 and is
    /// therefore what any uninitialized ResourceType field holds.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("ResourceType")]
    public enum ResourceType
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("None")]
        None = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Device")]
        Device = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("User")]
        User = 2
    }
}

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier
{
    /// <summary>
    /// The attribute strings, not the C# identifiers, are matched against the service, so a C#
    /// member can be renamed without effect as long as its attribute string stays the same.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("NotificationType")]
    public enum NotificationType
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Ticker")]
        Ticker = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Popup")]
        Popup = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Toaster")]
        Toaster = 2
    }

    /// <summary>
    /// Bottom is 0, so a TickerPosition that is never set reads as Bottom.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("TickerPosition")]
    public enum TickerPosition
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Bottom")]
        Bottom = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Top")]
        Top = 1
    }

    /// <summary>
    /// Values are not in speed order: Normal is 0, Slowest 1, Slow 2, Fast 6 and Faster 9, so
    /// comparing members with &lt; or &gt; does not rank them by speed.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("TickerSpeed")]
    public enum TickerSpeed
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Normal")]
        Normal = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Slowest")]
        Slowest = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Slow")]
        Slow = 2,
        /// <summary>
        /// Because of the gaps after 2 and 6, a cast from an int such as 3 yields a TickerSpeed
        /// that matches no named member.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("Fast")]
        Fast = 6,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Faster")]
        Faster = 9
    }

    /// <summary>
    /// Short is 0, so a ToasterDuration that is never set reads as Short.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("ToasterDuration")]
    public enum ToasterDuration
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Short")]
        Short = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Long")]
        Long = 1
    }
}

namespace ConfigMgr.TickerClient.ServiceClients.System
{
    /// <summary>
    /// Values match System.DayOfWeek member by member, Sunday 0 through Saturday 6, but the two are
    /// distinct types, so converting between them needs a cast through int.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("DayOfWeek")]
    public enum DayOfWeek
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Sunday")]
        Sunday = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Monday")]
        Monday = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Tuesday")]
        Tuesday = 2,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Wednesday")]
        Wednesday = 3,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Thursday")]
        Thursday = 4,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Friday")]
        Friday = 5,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Saturday")]
        Saturday = 6
    }
}

namespace ConfigMgr.TickerClient.ServiceClients.System.Net
{
    /// <summary>
    /// Each value equals its HTTP status code, so (HttpStatusCode)404 gives NotFound. This is a
    /// separate type from System.Net.HttpStatusCode, so values move between them through an int
    /// cast, and codes absent here, such as 429, cast to an unnamed value for which Enum.IsDefined
    /// returns false.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("HttpStatusCode")]
    public enum HttpStatusCode
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Continue")]
        Continue = 100,
        [global::Microsoft.OData.Client.OriginalNameAttribute("SwitchingProtocols")]
        SwitchingProtocols = 101,
        /// <summary>
        /// A success test such as (int)code / 100 == 2 covers OK through PartialContent, values 200
        /// to 206.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("OK")]
        OK = 200,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Created")]
        Created = 201,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Accepted")]
        Accepted = 202,
        [global::Microsoft.OData.Client.OriginalNameAttribute("NonAuthoritativeInformation")]
        NonAuthoritativeInformation = 203,
        [global::Microsoft.OData.Client.OriginalNameAttribute("NoContent")]
        NoContent = 204,
        [global::Microsoft.OData.Client.OriginalNameAttribute("ResetContent")]
        ResetContent = 205,
        [global::Microsoft.OData.Client.OriginalNameAttribute("PartialContent")]
        PartialContent = 206,
        [global::Microsoft.OData.Client.OriginalNameAttribute("MultipleChoices")]
        MultipleChoices = 300,
        [global::Microsoft.OData.Client.OriginalNameAttribute("MovedPermanently")]
        MovedPermanently = 301,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Redirect")]
        Redirect = 302,
        [global::Microsoft.OData.Client.OriginalNameAttribute("SeeOther")]
        SeeOther = 303,
        [global::Microsoft.OData.Client.OriginalNameAttribute("NotModified")]
        NotModified = 304,
        [global::Microsoft.OData.Client.OriginalNameAttribute("UseProxy")]
        UseProxy = 305,
        /// <summary>
        /// A code's class is its value divided by 100 with integer division, e.g. 306 / 100 = 3 for
        /// this redirection-range member.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("Unused")]
        Unused = 306,
        [global::Microsoft.OData.Client.OriginalNameAttribute("TemporaryRedirect")]
        TemporaryRedirect = 307,
        [global::Microsoft.OData.Client.OriginalNameAttribute("BadRequest")]
        BadRequest = 400,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Unauthorized")]
        Unauthorized = 401,
        [global::Microsoft.OData.Client.OriginalNameAttribute("PaymentRequired")]
        PaymentRequired = 402,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Forbidden")]
        Forbidden = 403,
        [global::Microsoft.OData.Client.OriginalNameAttribute("NotFound")]
        NotFound = 404,
        [global::Microsoft.OData.Client.OriginalNameAttribute("MethodNotAllowed")]
        MethodNotAllowed = 405,
        [global::Microsoft.OData.Client.OriginalNameAttribute("NotAcceptable")]
        NotAcceptable = 406,
        [global::Microsoft.OData.Client.OriginalNameAttribute("ProxyAuthenticationRequired")]
        ProxyAuthenticationRequired = 407,
        [global::Microsoft.OData.Client.OriginalNameAttribute("RequestTimeout")]
        RequestTimeout = 408,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Conflict")]
        Conflict = 409,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Gone")]
        Gone = 410,
        [global::Microsoft.OData.Client.OriginalNameAttribute("LengthRequired")]
        LengthRequired = 411,
        [global::Microsoft.OData.Client.OriginalNameAttribute("PreconditionFailed")]
        PreconditionFailed = 412,
        [global::Microsoft.OData.Client.OriginalNameAttribute("RequestEntityTooLarge")]
        RequestEntityTooLarge = 413,
        [global::Microsoft.OData.Client.OriginalNameAttribute("RequestUriTooLong")]
        RequestUriTooLong = 414,
        [global::Microsoft.OData.Client.OriginalNameAttribute("UnsupportedMediaType")]
        UnsupportedMediaType = 415,
        [global::Microsoft.OData.Client.OriginalNameAttribute("RequestedRangeNotSatisfiable")]
        RequestedRangeNotSatisfiable = 416,
        [global::Microsoft.OData.Client.OriginalNameAttribute("ExpectationFailed")]
        ExpectationFailed = 417,
        /// <summary>
        /// The 4xx members stop at 417 and resume at 426, so 418 through 425 have no named member.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("UpgradeRequired")]
        UpgradeRequired = 426,
        /// <summary>
        /// A check such as (int)code &gt;= 500 selects InternalServerError through
        /// HttpVersionNotSupported.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("InternalServerError")]
        InternalServerError = 500,
        [global::Microsoft.OData.Client.OriginalNameAttribute("NotImplemented")]
        NotImplemented = 501,
        [global::Microsoft.OData.Client.OriginalNameAttribute("BadGateway")]
        BadGateway = 502,
        [global::Microsoft.OData.Client.OriginalNameAttribute("ServiceUnavailable")]
        ServiceUnavailable = 503,
        [global::Microsoft.OData.Client.OriginalNameAttribute("GatewayTimeout")]
        GatewayTimeout = 504,
        /// <summary>
        /// 505 is the highest value, so any larger code cast to this type is undefined.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("HttpVersionNotSupported")]
        HttpVersionNotSupported = 505
    }
}
