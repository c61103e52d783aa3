/*
 * Holds process-wide configuration in static fields: folder paths, tokens, the text encoding, scan
 * periods, optional sender and receiver ID checks and an optional fixed extension. The static
 * constructor seeds defaults, and the string setters trim their input. The readiness and
 * IsValidSettings getters recompute from current values and the file system on every read; only
 * the single-byte encoding list is cached. The instance constructor does nothing, since every
 * member is static and shared.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Diagnostics;
using System.Configuration.Provider;
using System.Configuration.Internal;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace QUADEBEX {
    #region Settings
    public class Settings {

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Settings() {
        }

        #region Static Properties
        /// <summary>
        /// Stays null until SupportedEncodings is first read, then is reused.
        /// </summary>
        private static ObservableCollection<Encoding> _SupportedEncodings;
        public static ReadOnlyObservableCollection<Encoding> SupportedEncodings {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                // On the first read every encoding the runtime lists is materialized, and only
                // those with IsSingleByte true are kept, matching the check Writer makes on its
                // encoding.
                if (_SupportedEncodings == null) {

                    _SupportedEncodings = new ObservableCollection<Encoding>();
                    foreach (var encodingInfo in Encoding.GetEncodings()) {
                        Encoding possibleByteCharacter = encodingInfo.GetEncoding();
                        if (possibleByteCharacter.IsSingleByte) {
                            _SupportedEncodings.Add(possibleByteCharacter);
                        }
                    }
                }
                // Each call returns a new read-only wrapper, but every wrapper views the same
                // cached collection.
                return new ReadOnlyObservableCollection<Encoding>(_SupportedEncodings);
            }

        }

        private static string _GDTDirectory;
        public static string GDTDirectory {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _GDTDirectory;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _GDTDirectory = value;
            }
        }
        public static bool IsDataDirectoryReady {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                // Hits the file system on each read; a path that is set but missing, or that names
                // a file rather than a folder, yields false.
                return !String.IsNullOrEmpty(GDTDirectory) && System.IO.Directory.Exists(GDTDirectory);
            }
        }

        private static string _GDTQueueDirectory;
        public static string GDTQueueDirectory {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _GDTQueueDirectory;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _GDTQueueDirectory = value;
            }
        }
        public static bool IsQueueDirectoryReady {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                // Same rule as IsDataDirectoryReady, applied to the queue folder.
                return !String.IsNullOrEmpty(GDTQueueDirectory) && System.IO.Directory.Exists(GDTQueueDirectory);
            }
        }

        private static string _DeviceToken;
        public static string DeviceToken {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _DeviceToken;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                // Null is stored as null; any other value loses surrounding whitespace, so "  abc
                // " is stored as "abc" and an all-space value becomes empty, which IsValidSettings
                // rejects.
                _DeviceToken = value == null ? value : value.Trim();
            }
        }

        private static string _EDPToken;
        public static string EDPToken {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _EDPToken;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                // Trimmed the same way as DeviceToken.
                _EDPToken = value == null ? value : value.Trim();
            }
        }

        private static Encoding _GDTEncoding;
        public static Encoding GDTEncoding {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _GDTEncoding;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _GDTEncoding = value;
            }
        }

        /// <summary>
        /// Defaults to 5 from the static constructor; being uint it may be 0 but never negative.
        /// </summary>
        private static uint _ImportScanPerioudInSeconds;
        public static uint ImportScanPerioudInSeconds {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _ImportScanPerioudInSeconds;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _ImportScanPerioudInSeconds = value;
            }
        }
        /// <summary>
        /// Defaults to 10.
        /// </summary>
        private static uint _ExportScanPerioudInSeconds;
        public static uint ExportScanPerioudInSeconds {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _ExportScanPerioudInSeconds;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _ExportScanPerioudInSeconds = value;
            }
        }

        /// <summary>
        /// Defaults to false, since the static constructor leaves it unset; when true,
        /// IsValidSettings also requires a non-empty ReceiverGDTID.
        /// </summary>
        private static bool _IsValidatingReceiverGDTID;
        public static bool IsValidatingReceiverGDTID {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _IsValidatingReceiverGDTID;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _IsValidatingReceiverGDTID = value;
            }
        }
        private static string _ReceiverGDTID;
        public static string ReceiverGDTID {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                // Trimmed like the tokens, so a whitespace-only ID counts as empty in
                // IsValidSettings.
                _ReceiverGDTID = value == null ? value : value.Trim();
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _ReceiverGDTID;
            }
        }

        /// <summary>
        /// Defaults to false; when true, IsValidSettings also requires a non-empty SenderGDTID.
        /// </summary>
        private static bool _IsValidatingSenderGDTID;
        public static bool IsValidatingSenderGDTID {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _IsValidatingSenderGDTID;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _IsValidatingSenderGDTID = value;
            }
        }
        private static string _SenderGDTID;
        public static string SenderGDTID {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _SenderGDTID = value == null ? value : value.Trim();
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _SenderGDTID;
            }
        }

        /// <summary>
        /// Only has to be non-empty when _IsUsingStaticExtension is true; they start as empty and
        /// false.
        /// </summary>
        private static string _StaticExtension;
        private static bool _IsUsingStaticExtension;
        public static bool IsUsingStaticExtension {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _IsUsingStaticExtension;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _IsUsingStaticExtension = value;
            }
        }
        public static string StaticExtension {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _StaticExtension;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _StaticExtension = value == null ? value : value.Trim();
            }
        }
        #endregion Static Properties

        #region Static Constructor
        /// <summary>
        /// Runs once before any static member is first used, so every string starts empty rather
        /// than null, and IsValidSettings stays false until the tokens and folders are set.
        /// </summary>
        static Settings() {
            _GDTDirectory = String.Empty;
            _GDTQueueDirectory = String.Empty;
            _DeviceToken = String.Empty;
            _EDPToken = String.Empty;
            // GetEncoding takes a code page number here; if the runtime cannot supply it, the call
            // throws, and any later use of Settings then fails with TypeInitializationException.
            _GDTEncoding = Encoding.GetEncoding(437);
            _ImportScanPerioudInSeconds = 5;
            _ExportScanPerioudInSeconds = 10;
            _ReceiverGDTID = String.Empty;
            _SenderGDTID = String.Empty;
            _StaticExtension = String.Empty;
        }

        #endregion Static Constructor
        #region Validate Settings
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: tokens, the extension if
        /// enabled, the queue and data folders on disk, then the optional ID checks. GDTEncoding
        /// and the scan periods are not checked. For example, with both tokens set, no static
        /// extension and both folders present, the result is true unless an ID check is on with an
        /// empty ID.
        /// </summary>
        public static bool IsValidSettings {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                if (String.IsNullOrEmpty(DeviceToken)) { return false; }
                if (String.IsNullOrEmpty(EDPToken)) { return false; }
                if (IsUsingStaticExtension) {
                    if (String.IsNullOrEmpty(StaticExtension)) { return false; }
                }
                if (!IsQueueDirectoryReady) { return false; }
                if (!IsDataDirectoryReady) { return false; }
                if (IsValidatingReceiverGDTID && String.IsNullOrEmpty(ReceiverGDTID)) { return false; }
                if (IsValidatingSenderGDTID && String.IsNullOrEmpty(SenderGDTID)) { return false; }

                return true;
            }
        }
        #endregion Validate Settings
    }

    #endregion //Settings

}
