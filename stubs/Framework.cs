// Stand-in for the host CRM's SDK (namespaces Act.Framework.*), which can't be had here: an
// in-memory database with only the members that the plug-in calls, and the few that a host uses to
// fill it (fields, contacts, custom tables, users).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Entities;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.Shared.Collections;

namespace Act.Framework
{
    public class ActFramework
    {
        public ActFramework(string workgroupFolder)
        {
            Contacts = new ContactManager(this);
            Companies = new CompanyManager(this);
            CustomEntities = new CustomEntityManager();
            Lookups = new LookupManager(this);
            SupplementalFileManager = new SupplementalFileManager(workgroupFolder);
        }

        public ContactManager Contacts { get; }
        public CompanyManager Companies { get; }
        public CustomEntityManager CustomEntities { get; }
        public LookupManager Lookups { get; }
        public SupplementalFileManager SupplementalFileManager { get; }
        public UserManager Users { get; } = new UserManager();
        public RoleManager Roles { get; } = new RoleManager();
        public User CurrentUser { get; set; }
    }

    public interface IFilterCriteria
    {
        bool Matches(Entity entity);
    }

    public class ComparisonFilterCriteria : IFilterCriteria
    {
        /// <summary>
        /// This stub knows only equality, under four aliases of one value, and the constructor
        /// keeps no operation; the SDK's comparison filter offers further operations.
        /// </summary>
        public enum Operation { EqualTo, IsEqualTo = EqualTo, Equal = EqualTo, Equals = EqualTo }

        private readonly MutableEntityFieldDescriptor field;
        private readonly object value;

        public ComparisonFilterCriteria(MutableEntityFieldDescriptor field, Operation operation, object value)
        {
            this.field = field;
            this.value = value;
        }

        public bool Matches(Entity entity) => Equals(field.GetValue(entity), value);
    }
}

namespace Act.Framework.Database
{
    public enum FieldDataType
    {
        YesNo = 0, Character = 1, InitialCaps = 2, Lowercase = 3, Uppercase = 4, Phone = 5, URL = 6,
        Number = 7, Currency = 8, Decimal = 9, Date = 10, DateTime = 11, Time = 12, AnnualEvent = 13,
        Memo = 14, Email = 16, Address = 17
    }
}

namespace Act.Framework.Entities
{
    /// <summary>A record: its field values by the fields' real names.</summary>
    public abstract class Entity
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Guid ID { get; } = Guid.NewGuid();

        /// <summary>Saves the record: a new one is added to the database.</summary>
        public abstract void Update();
    }
}

namespace Act.Framework.MutableEntities
{
    public enum FieldNameType { RealName, Alias }

    public class MutableEntityFieldDescriptor
    {
        public MutableEntityFieldDescriptor(string realName, string displayName, FieldDataType type)
        {
            RealName = realName;
            DisplayName = displayName;
            ACTFieldType = type;
        }

        public string RealName { get; }
        public string DisplayName { get; }
        public FieldDataType ACTFieldType { get; }
        public bool IsReadOnly { get; set; }

        public object GetValue(Entity entity) => entity.Values.TryGetValue(RealName, out object value) ? value : null;

        public void SetValue(Entity entity, object value)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("The field " + DisplayName + " is read-only.");
            entity.Values[RealName] = value;
        }
    }
}

namespace Act.Framework.Contacts
{
    public class Contact : Entity
    {
        private readonly ActFramework framework;

        internal Contact(ActFramework framework)
        {
            this.framework = framework;
        }

        public string FullName { get; set; }
        public string Company { get; set; }
        public Guid CompanyID { get; private set; }
        public Guid RecordManagerID { get; private set; }
        public string ValidEmailAddress
        {
            get { return (string)framework.Contacts.EmailField.GetValue(this); }
            set { framework.Contacts.EmailField.SetValue(this, value); }
        }

        public void SetCompanyLink(Company company)
        {
            CompanyID = company.ID;
            Company = company.Name;
        }

        public void SetRecordManager(User user) => RecordManagerID = user.ID;

        public override void Update()
        {
            if (!framework.Contacts.All.Contains(this))
                framework.Contacts.All.Add(this);
        }

        public override string ToString() => FullName;
    }

    public class ContactList : List<Contact>
    {
        public ContactList(IEnumerable<Contact> contacts) : base(contacts) { }
    }

    public class ContactFieldDescriptor : MutableEntityFieldDescriptor
    {
        public ContactFieldDescriptor(string realName, string displayName, FieldDataType type) : base(realName, displayName, type) { }
    }

    public class CompanyContactMapItem
    {
        public string ContactFieldName { get; set; }
        public string CompanyFieldName { get; set; }
    }

    public class ContactManager
    {
        private readonly ActFramework framework;
        private readonly List<ContactFieldDescriptor> fields = new List<ContactFieldDescriptor>();
        internal readonly List<Contact> All = new List<Contact>();
        internal readonly ContactFieldDescriptor EmailField;

        internal ContactManager(ActFramework framework)
        {
            this.framework = framework;
            // Only the e-mail field exists until the host calls DefineField, whereas a contact
            // table in the SDK comes with its standard fields already defined.
            EmailField = DefineField("ValidEmailAddress", "E-mail", FieldDataType.Email);
        }

        /// <summary>The contact fields that are linked to company fields.</summary>
        public List<CompanyContactMapItem> LinkedFields { get; } = new List<CompanyContactMapItem>();

        public ContactFieldDescriptor DefineField(string realName, string displayName, FieldDataType type)
        {
            ContactFieldDescriptor field = new ContactFieldDescriptor(realName, displayName, type);
            fields.Add(field);
            return field;
        }

        public Contact CreateContact() => new Contact(framework);

        public ContactFieldDescriptor[] GetContactFieldDescriptors() => fields.ToArray();

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name, bool realName)
        {
            return fields.FirstOrDefault(f => (realName ? f.RealName : f.DisplayName) == name);
        }

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name, FieldNameType nameType)
        {
            return GetMutableEntityFieldDescriptor(name, nameType == FieldNameType.RealName);
        }

        public ContactList GetContactsByID(SortCriteria[] sort, Guid[] ids) => new ContactList(All.Where(c => ids.Contains(c.ID)));

        public ContactList GetContacts(SortCriteria[] sort, IFilterCriteria[] filters) => new ContactList(All.Where(c => filters.All(f => f.Matches(c))));

        public ContactList GetContactAsContactList(Contact contact) => new ContactList(new[] { contact });

        public CompanyContactMapItem[] GetLinkedCompanyContactFieldsMap() => LinkedFields.ToArray();
    }
}

namespace Act.Framework.Companies
{
    public class Company : Entity
    {
        private readonly ActFramework framework;

        internal Company(ActFramework framework)
        {
            this.framework = framework;
        }

        public string Name
        {
            get { return (string)framework.Companies.NameField.GetValue(this); }
            set { framework.Companies.NameField.SetValue(this, value); }
        }

        public Guid RecordManagerID { get; private set; }

        public ContactList GetContacts(SortCriteria[] sort) => new ContactList(framework.Contacts.All.Where(c => c.CompanyID == ID));

        public void SetRecordManager(User user) => RecordManagerID = user.ID;

        public override void Update()
        {
            if (!framework.Companies.All.Contains(this))
                framework.Companies.All.Add(this);
        }
    }

    public class CompanyList : List<Company>
    {
        public CompanyList(IEnumerable<Company> companies) : base(companies) { }
    }

    public class CompanyFieldDescriptor : MutableEntityFieldDescriptor
    {
        public CompanyFieldDescriptor(string realName, string displayName, FieldDataType type) : base(realName, displayName, type) { }
    }

    public class CompanyManager
    {
        private readonly ActFramework framework;
        private readonly List<CompanyFieldDescriptor> fields = new List<CompanyFieldDescriptor>();
        internal readonly List<Company> All = new List<Company>();
        internal readonly CompanyFieldDescriptor NameField;

        internal CompanyManager(ActFramework framework)
        {
            this.framework = framework;
            // The name field is the only company field here, and the manager has no method to add
            // more, whereas a company table in the SDK carries its standard fields.
            NameField = new CompanyFieldDescriptor("Name", "Company", FieldDataType.Character);
            fields.Add(NameField);
        }

        public Company CreateCompany() => new Company(framework);

        public CompanyFieldDescriptor[] GetCompanyFieldDescriptors() => fields.ToArray();

        public CompanyFieldDescriptor GetCompanyFieldDescriptor(string name, bool realName)
        {
            return fields.FirstOrDefault(f => (realName ? f.RealName : f.DisplayName) == name);
        }

        public CompanyList GetCompaniesByID(SortCriteria[] sort, Guid[] ids) => new CompanyList(All.Where(c => ids.Contains(c.ID)));

        public CompanyList GetCompanyAsCompanyList(Company company) => new CompanyList(new[] { company });
    }
}

namespace Act.Framework.CustomEntities
{
    public class CustomEntityDescriptor
    {
        internal readonly List<CustomSubEntity> Records = new List<CustomSubEntity>();

        internal CustomEntityDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A record of a custom table, linked to contacts and companies.</summary>
    public class CustomSubEntity : Entity
    {
        private readonly CustomEntityDescriptor table;

        public CustomSubEntity(CustomEntityDescriptor table)
        {
            this.table = table;
        }

        public ContactList Contacts { get; private set; } = new ContactList(new Contact[0]);
        public CompanyList Companies { get; private set; } = new CompanyList(new Company[0]);

        public void SetContacts(ContactList contacts) => Contacts = contacts;

        public void SetCompanies(CompanyList companies) => Companies = companies;

        public override void Update()
        {
            if (!table.Records.Contains(this))
                table.Records.Add(this);
        }
    }

    public class CustomEntityList<T> : List<T>
    {
        public CustomEntityList(IEnumerable<T> records) : base(records) { }
    }

    public class CustomSubEntityManager<T> where T : CustomSubEntity
    {
        private readonly CustomEntityDescriptor table;

        internal CustomSubEntityManager(CustomEntityDescriptor table)
        {
            this.table = table;
        }

        public CustomEntityList<T> GetCustomSubEntities(Contact contact, SortCriteria[] sort)
        {
            return new CustomEntityList<T>(table.Records.OfType<T>().Where(r => r.Contacts.Contains(contact)));
        }
    }

    public class CustomEntityManager
    {
        private readonly List<CustomEntityDescriptor> subEntities = new List<CustomEntityDescriptor>();

        /// <summary>Adds a custom table of records that belong to contacts and companies.</summary>
        public CustomEntityDescriptor DefineCustomSubEntity(string name)
        {
            CustomEntityDescriptor table = new CustomEntityDescriptor(name);
            subEntities.Add(table);
            return table;
        }

        public CustomEntityDescriptor[] GetCustomSubEntities() => subEntities.ToArray();

        public CustomSubEntityManager<T> GetSubEntityManager<T>(CustomEntityDescriptor table) where T : CustomSubEntity
        {
            return new CustomSubEntityManager<T>(table);
        }
    }
}

namespace Act.Framework.Lookups
{
    public enum LogicalOperator { And = 0, NONE }

    public enum OperatorEnum { EqualTo = 3, EQUAL = EqualTo }

    public class CriteriaColumn
    {
        internal CriteriaColumn(MutableEntityFieldDescriptor field)
        {
            Field = field;
        }

        internal MutableEntityFieldDescriptor Field { get; }
    }

    /// <summary>One condition of a look-up; every condition of a look-up must hold.</summary>
    public class Criteria
    {
        private readonly CriteriaColumn column;
        private readonly string value;

        /// <summary>
        /// Here the logical operator and the parenthesis counts are not kept, so conditions cannot
        /// be grouped, and the value is kept only as text; Matches compares it with the field's
        /// value as text, ignoring case, so 5 matches "5" and "ACME" matches "acme". The SDK builds
        /// grouped look-ups from these arguments.
        /// </summary>
        public Criteria(LogicalOperator logic, int openParentheses, int closeParentheses, CriteriaColumn column, OperatorEnum operation, object value)
        {
            this.column = column;
            this.value = Convert.ToString(value);
        }

        internal bool Matches(Entity entity)
        {
            return string.Equals(Convert.ToString(column.Field.GetValue(entity)), value, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>The records that a look-up found.</summary>
    public class Lookup
    {
        private readonly IEnumerable<Entity> found;

        internal Lookup(IEnumerable<Entity> found)
        {
            this.found = found;
        }

        public ContactList GetContacts(SortCriteria[] sort) => new ContactList(found.OfType<Contact>());

        public CompanyList GetCompanies(SortCriteria[] sort) => new CompanyList(found.OfType<Company>());
    }

    public class LookupManager
    {
        private readonly ActFramework framework;

        internal LookupManager(ActFramework framework)
        {
            this.framework = framework;
        }

        public CriteriaColumn GetCriteriaColumn(MutableEntityFieldDescriptor field) => new CriteriaColumn(field);

        public Lookup LookupContactsReplace(Criteria[] criteria, bool includePrivate, bool includeUsers)
        {
            return new Lookup(framework.Contacts.All.Where(c => criteria.All(k => k.Matches(c))).ToList());
        }

        public Lookup LookupCompaniesReplace(Criteria[] criteria)
        {
            return new Lookup(framework.Companies.All.Where(c => criteria.All(k => k.Matches(c))).ToList());
        }
    }
}

namespace Act.Framework.SupplementalFiles
{
    public enum SupplementalType { CompanionFile = 0, Script = 1, Addins = 4 }

    /// <summary>The workgroup's shared files: a folder per supplemental type under one root.</summary>
    public class Workgroup
    {
        private readonly string root;

        internal Workgroup(string root)
        {
            this.root = root;
        }

        public string GetTypePath(SupplementalType type, bool create)
        {
            string path = Path.Combine(root, type.ToString());
            if (create)
                Directory.CreateDirectory(path);
            return path;
        }
    }

    public class SupplementalFileManager
    {
        internal SupplementalFileManager(string workgroupFolder)
        {
            Workgroup = new Workgroup(workgroupFolder);
        }

        public Workgroup Workgroup { get; }
    }
}

namespace Act.Framework.Users
{
    public class Role
    {
        public Guid RoleID { get; } = Guid.NewGuid();
    }

    public class RoleManager
    {
        public Role Role_Administrator { get; } = new Role();
        public Role Role_Manager { get; } = new Role();
    }

    public class User
    {
        public User(string name, Role role)
        {
            Name = name;
            Role = role;
        }

        public Guid ID { get; } = Guid.NewGuid();
        public string Name { get; }
        public Role Role { get; }
    }

    public class UserManager
    {
        public List<User> Users { get; } = new List<User>();
    }
}
