/*
 * Defines the stored data model, mapped to database tables through XPO, built around UserAccount.
 * Device, DeviceHistory, SoftwareHistory and History rows each point to one account through named
 * associations, and UserAccount exposes them back as collections. PropertyValue holds per-account
 * name/value pairs through a plain reference. Every class derives from XPObject, so each row gets
 * a generated Oid key, and stored setters go through SetPropertyValue, which records the change in
 * the owning Session for the next commit. The unique indexes on Device, DeviceHistory,
 * SoftwareHistory and PropertyValue include the account, so a key may repeat across accounts but
 * not within one.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using System.Linq;

namespace GALNOREL.ClientData.DataAccess.Model
{
    /// <summary>
    /// Holds one device's counters and scan details under one account; the int? fields map to
    /// nullable columns, so a missing value is stored as NULL rather than 0.
    /// </summary>
    public class Device : XPObject
    {
        private int fDeviceId;
        private int fAccountId;
        private DateTime fImported;

        private DateTime fUpdated;
        private string fLanGroup;
        private string fHost;
        private int? fQueue;
        private int? fInsecure;
        private int? fEOL;
        private int? fPatched;
        private int? fTotal;
        private int fScore;
        private int? fGroupId;
        private int fScans;
        private int fScanType;
        private int fSoftwareInspectorId;
        private string fSoftwareInspectorVersion;
        private int? fZombie;
        private UserAccount fUserAccount;

        /// <summary>
        /// Unique index over DeviceId together with UserAccount: the same DeviceId may exist under
        /// two accounts, but a second Device with that DeviceId for one account violates the index
        /// when the session commits.
        /// </summary>
        [Indexed("UserAccount", Unique = true, Name = "UniqueDevice")]
        public int DeviceId
        {
            get => fDeviceId;
            set => SetPropertyValue(nameof(DeviceId), ref fDeviceId, value);
        }

        /// <summary>
        /// ColumnDefaultValue sets the database column default, which fills existing rows when a
        /// schema update adds the column; the C# field is unaffected and already starts at 0.
        /// </summary>
        [ColumnDefaultValue(0)]
        public int AccountId
        {
            get => fAccountId; set => SetPropertyValue(nameof(AccountId), ref fAccountId, value);
        }

        public DateTime Imported
        {
            get => fImported;
            set => SetPropertyValue(nameof(Imported), ref fImported, value);
        }

        public DateTime Updated
        {
            get => fUpdated;
            set => SetPropertyValue(nameof(Updated), ref fUpdated, value);
        }

        public string LanGroup
        {
            get => fLanGroup;
            set => SetPropertyValue(nameof(LanGroup), ref fLanGroup, value);
        }

        public string Host
        {
            get => fHost;
            set => SetPropertyValue(nameof(Host), ref fHost, value);
        }

        public int? Queue
        {
            get => fQueue;
            set => SetPropertyValue(nameof(Queue), ref fQueue, value);
        }

        public int? Insecure
        {
            get => fInsecure;
            set => SetPropertyValue(nameof(Insecure), ref fInsecure, value);
        }

        public int? EOL
        {
            get => fEOL;
            set => SetPropertyValue(nameof(EOL), ref fEOL, value);
        }

        public int? Patched
        {
            get => fPatched;
            set => SetPropertyValue(nameof(Patched), ref fPatched, value);
        }

        public int? Total
        {
            get => fTotal;
            set => SetPropertyValue(nameof(Total), ref fTotal, value);
        }

        [ColumnDefaultValue(0)]
        public int Score
        {
            get => fScore;
            set => SetPropertyValue(nameof(Score), ref fScore, value);
        }

        public int? GroupId
        {
            get => fGroupId;
            set => SetPropertyValue((nameof(GroupId)), ref fGroupId, value);
        }

        [ColumnDefaultValue(0)]
        public int Scans
        {
            get => fScans;
            set => SetPropertyValue((nameof(Scans)), ref fScans, value);
        }

        [ColumnDefaultValue(0)]
        public int ScanType
        {
            get => fScanType;
            set => SetPropertyValue(nameof(ScanType), ref fScanType, value);
        }

        /// <summary>
        /// The column default is 21, but a Device created in code still starts at 0, because
        /// neither the constructor nor AfterConstruction assigns it; set it explicitly if new rows
        /// need 21.
        /// </summary>
        [ColumnDefaultValue(21)]
        public int SoftwareInspectorId
        {
            get => fSoftwareInspectorId;
            set => SetPropertyValue(nameof(SoftwareInspectorId), ref fSoftwareInspectorId, value);
        }

        public string SoftwareInspectorVersion
        {
            get => fSoftwareInspectorVersion;
            set => SetPropertyValue(nameof(SoftwareInspectorVersion), ref fSoftwareInspectorVersion, value);
        }

        public int? Zombie
        {
            get => fZombie;
            set => SetPropertyValue(nameof(Zombie), ref fZombie, value);
        }


        /// <summary>
        /// The name must match UserAccount.Devices; assigning this also adds the Device to that
        /// account's Devices collection.
        /// </summary>
        [Association("DeviceReferencesUserAccount")]
        public UserAccount UserAccount
        {
            get => fUserAccount;
            set => SetPropertyValue((nameof(UserAccount)), ref fUserAccount, value);
        }


        public Device(Session session) : base(session)
        {
        }

        /// <summary>
        /// Runs only for objects created in code, not for rows loaded from the database, and sets
        /// no defaults.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }


    /// <summary>
    /// Dated snapshot of a device's score and counters; these counters are not nullable, so a null
    /// from Device must become a number before it is copied here.
    /// </summary>
    public class DeviceHistory : XPObject
    {
        private UserAccount fUserAccount;
        private int fDeviceId;
        private DateTime fDate;
        private int fScore;
        private int fInsecure;
        private int fEOL;
        private int fPatched;
        private int fTotal;


        /// <summary>
        /// Unique index over UserAccount, DeviceId and Date gives one snapshot per device per Date
        /// value per account; Date keeps its time part, so two snapshots on the same day at
        /// different times do not collide.
        /// </summary>
        [Indexed("DeviceId;Date", Unique = true, Name ="UniqueDeviceHistory")]
        [Association("DeviceHistoryReferencesUserAccount")]
        public UserAccount UserAccount
        {
            get => fUserAccount;
            set => SetPropertyValue("UserAccount", ref fUserAccount, value);
        }


        public int DeviceId
        {
            get => fDeviceId;
            set => SetPropertyValue(nameof(DeviceId), ref fDeviceId, value);
        }

        public DateTime Date
        {
            get => fDate;
            set => SetPropertyValue(nameof(Date), ref fDate, value);
        }

        public int Score
        {
            get => fScore;
            set => SetPropertyValue(nameof(Score), ref fScore, value);
        }

        public int Insecure
        {
            get => fInsecure;
            set => SetPropertyValue(nameof(Insecure), ref fInsecure, value);
        }

        public int EOL
        {
            get => fEOL;
            set => SetPropertyValue(nameof(EOL), ref fEOL, value);
        }


        public int Patched
        {
            get => fPatched;
            set => SetPropertyValue(nameof(Patched), ref  fPatched, value);
        }

        public int Total
        {
            get => fTotal;
            set => SetPropertyValue(nameof(Total), ref fTotal, value);
        }

        public DeviceHistory(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }

    /// <summary>
    /// One run against an account, with the API name, start and end times and result text, the
    /// fields SyncResult carries; with no unique index, each run adds a row.
    /// </summary>
    public class History : XPObject
    {
        private UserAccount fUserAccount;
        private string fAPI;
        private DateTime fStart;
        private DateTime fEnd;
        private string fResult;

        [Association("HistoryReferencesUserAccount")]
        public UserAccount UserAccount
        {
            get => fUserAccount;
            set => SetPropertyValue((nameof(UserAccount)), ref fUserAccount, value);
        }

        public string API
        {
            get => fAPI;
            set => SetPropertyValue((nameof(API)), ref fAPI, value);
        }

        public DateTime Start
        {
            get => fStart;
            set => SetPropertyValue((nameof(Start)), ref fStart, value);
        }
        public DateTime End
        {
            get => fEnd;
            set => SetPropertyValue(nameof(End), ref fEnd, value);
        }
        public string Result
        {
            get => fResult;
            set => SetPropertyValue(nameof(Result), ref fResult, value);
        }

        public History(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }

    public class SoftwareHistory : XPObject
    {
        private UserAccount fUserAccount;
        private int fProductId;
        private int fDeviceId;
        private string fProductName;
        private int fInstallations;
        private int fSecureStatus;
        private int fSoftwareType;
        private int fCriticality;
        private DateTime fDate;

        /// <summary>
        /// Unique index over UserAccount, ProductId, DeviceId, SecureStatus, Criticality and Date;
        /// Installations, SoftwareType and ProductName lie outside it, so two rows that differ only
        /// in those conflict on commit.
        /// </summary>
        [Indexed("ProductId;DeviceId;SecureStatus;Criticality;Date", Unique = true, Name ="UniqueSoftwareHistory")]
        [Association("SoftwareHistoryReferencesUserAccount")]
        public UserAccount UserAccount
        {
            get => fUserAccount;
            set => SetPropertyValue((nameof(UserAccount)), ref fUserAccount, value);
        }

        public int ProductId
        {
            get => fProductId;
            set => SetPropertyValue((nameof(ProductId)), ref fProductId, value);
        }

        [ColumnDefaultValue(0)]
        public int DeviceId
        {
            get => fDeviceId;
            set => SetPropertyValue((nameof(DeviceId)), ref fDeviceId, value);
        }

        public string ProductName
        {
            get => fProductName;
            set => SetPropertyValue((nameof(ProductName)), ref fProductName, value);
        }

        public int Installations
        {
            get => fInstallations;
            set => SetPropertyValue((nameof(Installations)), ref fInstallations, value);
        }


        [ColumnDefaultValue(0)]
        public int SecureStatus
        {
            get => fSecureStatus;
            set => SetPropertyValue((nameof(SecureStatus)), ref fSecureStatus, value);
        }

        public int SoftwareType
        {
            get => fSoftwareType;
            set => SetPropertyValue((nameof(SoftwareType)), ref fSoftwareType, value);
        }

        [ColumnDefaultValue(0)]
        public int Criticality
        {
            get => fCriticality;
            set => SetPropertyValue((nameof(Criticality)), ref fCriticality, value);
        }

        public DateTime Date
        {
            get => fDate;
            set => SetPropertyValue((nameof(Date)), ref fDate, value);
        }

        public SoftwareHistory(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }

    public class PropertyValue : XPObject
    {
        private string fProperty;
        private string fValue;
        private UserAccount fUserAccount;

        /// <summary>
        /// Unique index over Property and UserAccount: each name occurs once per account, so an
        /// update must change the existing row's Value rather than add another row.
        /// </summary>
        [Indexed("UserAccount", Unique = true, Name ="UniqueProperty")]
        public string Property
        {
            get => fProperty;
            set => SetPropertyValue((nameof(Property)), ref fProperty, value);
        }

        public string Value
        {
            get => fValue;
            set => SetPropertyValue((nameof(Value)), ref fValue, value);
        }

        /// <summary>
        /// Plain reference without an Association, so UserAccount has no collection of these; find
        /// them by querying on this field.
        /// </summary>
        public UserAccount UserAccount
        {
            get => fUserAccount;
            set => SetPropertyValue((nameof(UserAccount)), ref fUserAccount, value);
        }

        public PropertyValue(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }

    /// <summary>
    /// Stores one site login and owns the dated data; Status, Progress and UpdatePassword live only
    /// in memory and are lost when the object is reloaded.
    /// </summary>
    public class UserAccount : XPObject
    {
        private string fSiteUrl;
        private string fUserName;

        [NonPersistent]
        public string Status { get; set; }

        [NonPersistent]
        public int Progress { get; set; }

        [NonPersistent]
        public string UpdatePassword { get; set; }

        private string fPasswordEncrypted;

        /// <summary>
        /// Not stored itself: each read decrypts PasswordEncrypted, and each write encrypts into
        /// PasswordEncrypted, so only the encrypted form reaches the database.
        /// </summary>
        [NonPersistent]
        internal string Password
        {
            get =>
                Services.Encryption.Decrypt(PasswordEncrypted, "<ENCRYPTION-KEY>");
            set => PasswordEncrypted = Services.Encryption.Encrypt(value, "<ENCRYPTION-KEY>");
        }
        /// <summary>
        /// Returns true when another stored account has the same UserName and SiteUrl ignoring
        /// case, e.g. a stored "Admin" at "Site-A" matches this "admin" at "site-a"; the Oid test
        /// stops a saved account from matching itself. The parameterless XPCollection uses XPO's
        /// default session and Any walks the accounts in memory, so every stored UserName and
        /// SiteUrl must be non-null.
        /// </summary>
        public bool Exist()
        {
            using (var accounts = new XPCollection<UserAccount>())
            {
                if (accounts.Any(user =>
                    user.UserName.Equals(UserName, StringComparison.InvariantCultureIgnoreCase) &&
                    user.SiteUrl.Equals(SiteUrl, StringComparison.InvariantCultureIgnoreCase) && user.Oid != Oid))
                {
                    return true;
                }                    
            }

            return false;
        }

        /// <summary>
        /// Unique index over SiteUrl, UserName and GCRecord; XPObject marks deleted rows by setting
        /// GCRecord, so a deleted account does not block reuse of its URL and name; case handling
        /// follows the database collation, and Exist adds a case-insensitive check in code.
        /// </summary>
        [Indexed("UserName;GCRecord", Unique = true, Name ="UniqueUrlUserName")]
        public string SiteUrl
        {
            get => fSiteUrl;
            set => SetPropertyValue((nameof(SiteUrl)), ref fSiteUrl, value);
        }

        public string UserName
        {
            get => fUserName;
            set => SetPropertyValue((nameof(UserName)), ref fUserName, value);
        }

        public string PasswordEncrypted
        {
            get => fPasswordEncrypted;
            set => SetPropertyValue((nameof(PasswordEncrypted)), ref fPasswordEncrypted, value);
        }

        private DateTime fDeviceLastRun;
        private DateTime fDeviceHistoryLastRun;
        private DateTime fSoftwareHistoryLastRun;

        /// <summary>
        /// These run times start at DateTime.MinValue until assigned, because nothing in the class
        /// sets them.
        /// </summary>
        public DateTime DeviceLastRun
        {
            get => fDeviceLastRun;
            set => SetPropertyValue((nameof(DeviceLastRun)), ref fDeviceLastRun, value);
        }


        public DateTime DeviceHistoryLastRun
        {
            get => fDeviceHistoryLastRun;
            set => SetPropertyValue((nameof(DeviceHistoryLastRun)), ref fDeviceHistoryLastRun, value);
        }

        public DateTime SoftwareHistoryLastRun
        {
            get => fSoftwareHistoryLastRun;
            set => SetPropertyValue((nameof(SoftwareHistoryLastRun)), ref fSoftwareHistoryLastRun, value);
        }


        /// <summary>
        /// Loaded on demand by GetCollection; each name must equal the one on the child's
        /// UserAccount property, and adding a child here sets that child's UserAccount.
        /// </summary>
        [Association("DeviceReferencesUserAccount")]
        public XPCollection<Device> Devices => GetCollection<Device>(nameof(Devices));

        [Association("DeviceHistoryReferencesUserAccount")]
        public XPCollection<DeviceHistory> DeviceHistories => GetCollection<DeviceHistory>(nameof(DeviceHistories));

    
        [Association("SoftwareHistoryReferencesUserAccount")]
        public XPCollection<SoftwareHistory> SoftwareHistories => GetCollection<SoftwareHistory>(nameof(SoftwareHistories));


        [Association("HistoryReferencesUserAccount")]
        public XPCollection<History> Histories => GetCollection<History>(nameof(Histories));
        
        public UserAccount(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }
}
