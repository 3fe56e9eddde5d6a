/*
 * Calls the view models, SupplierFileInfo and SuppliersRepository directly, without the site. The
 * save test expects Newark to have no options record at the start, so the first Save must create
 * one; the theory writes each brand's own string settings through FillCATSupplierOptions and reads
 * them back through Init on a fresh instance; the last two tests parse and rewrite the ini text
 * kept in an options record's Data.
 */
using System;
using System.IO;
using System.Linq;
using Altium.Sdk.DxpAppServer.PartCatalog;
using CatalogManagement.Models;
using CatalogManagement.ViewModel;
using Xunit;

namespace CatalogManagement.Tests
{
    public class ViewModelTests
    {
        private const string NewarkGuid = "2DD1EAEE-0262-4104-B079-B200C89BD5C3";

        [Fact]
        public void Save_CreatesTheOptionsRecordOnFirstSave_AndStoresNothingForAnUnknownGuid()
        {
            var repository = new SuppliersRepository();
            Assert.Empty(repository.GetCAT_SupplierOptions(string.Format("SupplierGUID='{0}'", NewarkGuid)));

            SuppliersViewModel.Save(repository, new NewarkViewModel { Guid = NewarkGuid, IsActive = true, IntervalValue = 600, UserName = "n" });
            // A GUID that no supplier has, with a quote in it, must store nothing.
            SuppliersViewModel.Save(repository, new NewarkViewModel { Guid = "O'Unknown", IntervalValue = 60 });

            var options = repository.GetCAT_SupplierOptions(string.Format("SupplierGUID='{0}'", NewarkGuid)).Single();
            Assert.Equal(600, options.Interval);
            // Data holds settings as Key = value lines, with spaces around the equals sign.
            Assert.Contains("UserName = n", options.Data);
            Assert.True(repository.GetCAT_Suppliers(string.Format("GUID='{0}'", NewarkGuid)).Single().IsActive);
            // Still eight suppliers, so the unknown GUID added none.
            Assert.Equal(8, repository.GetCAT_Suppliers(string.Empty).Count);
            Assert.DoesNotContain(repository.GetCAT_SupplierOptions(string.Empty), o => o.SupplierGUID != null && o.SupplierGUID.Contains("Unknown"));
        }

        [Theory]
        [InlineData(typeof(AlliedViewModel))]
        [InlineData(typeof(ArrowViewModel))]
        [InlineData(typeof(FarnellViewModel))]
        [InlineData(typeof(MouserViewModel))]
        [InlineData(typeof(TMEViewModel))]
        public void Init_ReadsBackEveryKeyThatFillWrote_AndABlankPasswordKeepsTheStoredOne(Type brand)
        {
            // Takes public string properties with a setter, other than those declared on
            // SuppliersViewModel itself; each is set to its name plus " value", so Password gets
            // "Password value".
            var settings = brand.GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetSetMethod() != null
                && p.DeclaringType != typeof(SuppliersViewModel)).ToList();
            var written = (SuppliersViewModel)Activator.CreateInstance(brand);
            settings.ForEach(p => p.SetValue(written, p.Name + " value"));
            // The unrelated [Other] section must survive Fill, written back as Key = kept.
            var options = new CATSupplierOptions { Data = "[Other]\nKey=kept\n" };
            written.FillCATSupplierOptions(options);

            var read = (SuppliersViewModel)Activator.CreateInstance(brand);
            // A fresh instance can only get these values from options.Data.
            read.Init(new CATSupplier(), options);
            settings.ForEach(p => Assert.Equal(p.Name + " value", p.GetValue(read)));
            Assert.Contains("Key = kept", options.Data);

            var password = brand.GetProperty("Password");
            if (password == null)
                return;
            // A blank password keeps the stored one, but once UserName is blank too the read
            // password is empty.
            password.SetValue(written, string.Empty);
            written.FillCATSupplierOptions(options);
            read.Init(new CATSupplier(), options);
            Assert.Equal("Password value", password.GetValue(read));

            brand.GetProperty("UserName").SetValue(written, string.Empty);
            written.FillCATSupplierOptions(options);
            read.Init(new CATSupplier(), options);
            Assert.Equal(string.Empty, password.GetValue(read));
        }

        [Fact]
        public void SupplierFileInfo_ReadsConnectionStringAndTheMappingOfEveryFieldMapSection()
        {
            var info = new SupplierFileInfo();
            // Only [CapsFieldMap] gives a mapping: [FieldMap2] has no ParameterName and [Other]
            // must be ignored, so Part maps to Value.
            info.InitByIniDataStr("[DatabaseLinks]\nConnectionString=Driver=X;Data Source=C:\\a.mdb;Pwd=1\n" +
                "[CapsFieldMap]\nOptions=FieldName=Part|ParameterName=Value\n[FieldMap2]\nOptions=Table=T|FieldName=Size\n[Other]\nOptions=FieldName=A|ParameterName=B\n");
            // The connection string is everything after the first equals sign of its line; the
            // path-less form swaps the Data Source value for [].
            Assert.Equal("Driver=X;Data Source=C:\\a.mdb;Pwd=1", info.ConnectionString);
            Assert.Equal("Driver=X;Data Source=[];Pwd=1", info.ConnectionStringWithoutPath);
            Assert.Equal("Value", info.FieldMapping.Single().Value);
            Assert.Equal("Part", info.FieldMapping.Single().Key);

            var withoutSeparator = new SupplierFileInfo();
            withoutSeparator.InitByIniDataStr("[DatabaseLinks]\nConnectionString=Data Source=a.mdb\n");
            // With no semicolon ending the Data Source value, the path-less form is null.
            Assert.Null(withoutSeparator.ConnectionStringWithoutPath);

            var withoutConnectionString = new SupplierFileInfo();
            withoutConnectionString.InitByIniDataStr("[DatabaseLinks]\nDatabasePathRelative=a.mdb\n[CapsFieldMap]\nOptions=FieldName=|ParameterName=Value\n");
            // No ConnectionString key gives an empty string, not null, and an empty FieldName maps
            // under the empty key.
            Assert.Equal(string.Empty, withoutConnectionString.ConnectionString);
            Assert.Equal("Value", withoutConnectionString.FieldMapping[string.Empty]);
        }

        [Fact]
        public void Odbc_FillCATSupplierOptions_TakesTheUpload_KeepsTheText_RewritesTheConnectionString_AndClears()
        {
            var options = new CATSupplierOptions();
            var upload = Path.GetTempFileName();
            File.WriteAllText(upload, "[DatabaseLinks]\nConnectionString=Data Source=old.mdb;\n[PartsFieldMap]\nOptions=FieldName=P|ParameterName=Q\n");
            // An upload is copied into Data as is, with Filename as FileName.
            new OdbcViewModel { Filename = "parts.ini", TempFilePath = upload }.FillCATSupplierOptions(options);
            Assert.Equal("parts.ini", options.FileName);
            Assert.Equal(File.ReadAllText(upload), options.Data);

            // A new ConnectionString without AbsolutePath leaves Data alone; with AbsolutePath it
            // is written in and the field map kept.
            new OdbcViewModel { Filename = "parts.ini", ConnectionString = "Data Source=/new.mdb;" }.FillCATSupplierOptions(options);
            Assert.Equal(File.ReadAllText(upload), options.Data);

            new OdbcViewModel { Filename = "parts.ini", ConnectionString = "Data Source=/new.mdb;", AbsolutePath = "/new.mdb" }.FillCATSupplierOptions(options);
            var info = new SupplierFileInfo();
            info.InitByIniDataStr(options.Data);
            Assert.Equal("Data Source=/new.mdb;", info.ConnectionString);
            Assert.Equal("Q", info.FieldMapping["P"]);

            // An empty Filename clears FileName and Data even with an upload path given.
            new OdbcViewModel { Filename = string.Empty, TempFilePath = upload }.FillCATSupplierOptions(options);
            Assert.Null(options.FileName);
            Assert.Null(options.Data);
        }
    }
}
