/*
 * Exercises SafirDataStore against a real JSON file with an eleven-field product module: adding,
 * editing in place, deleting, and refusing invalid records. Each test writes through one store and
 * reads back through a fresh store on the same path, so it checks what reached the file, not just
 * memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SafirAppFramework;
using Xunit;

namespace PellaVex.Tests
{
    public class SafirDataStoreTests
    {
        /// <summary>
        /// Only StokKodu is autonumber, so NewRecord fills just that field; AlisFiyati and
        /// SatisFiyati are the money fields the store validates.
        /// </summary>
        private static readonly SafirModuleDefinition Products = new SafirModuleDefinition
        {
            Key = "products",
            Fields = new List<SafirFieldDefinition>
            {
                Field("StokKodu", "Stok Kodu", "autonumber", true),
                Field("Barkod", "Barkod / QR Kod", "text"),
                Field("UrunAdi", "Ürün Adı", "text", true),
                Field("MarkaModel", "Marka / Model", "text"),
                Field("Kategori", "Kategori", "select", true),
                Field("Birim", "Birim", "select", true),
                Field("AlisFiyati", "Alış Fiyatı", "money", true),
                Field("SatisFiyati", "Satış Fiyatı", "money", true),
                Field("KdvOrani", "KDV Oranı (%)", "select"),
                Field("MinStok", "Minimum Stok (Uyarı)", "text", true),
                Field("RafKonumu", "Raf / Depo Konumu", "text"),
            }
        };

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own random folder, which
        /// exists only once the first Write creates it.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "pellavex.json");

        private static SafirFieldDefinition Field(string key, string label, string type, bool required = false)
        {
            return new SafirFieldDefinition { Key = key, Label = label, Type = type, Required = required };
        }

        /// <summary>
        /// Fills every required field with valid values; the stock code comes from NewRecord, so it
        /// reflects only the records already saved.
        /// </summary>
        private static Dictionary<string, string> Product(SafirDataStore store, string name)
        {
            var record = store.NewRecord(Products);
            record["UrunAdi"] = name;
            record["Kategori"] = "Market";
            record["Birim"] = "Adet";
            record["AlisFiyati"] = "1.250,50";
            record["SatisFiyati"] = "1500";
            record["MinStok"] = "5";
            return record;
        }

        private List<Dictionary<string, string>> ReadBack()
        {
            // A new store reads the file from disk, so this shows persisted data rather than the
            // test store's memory.
            return new SafirDataStore(path).GetRecords("products");
        }

        [Fact]
        public void AddedRecordsAreNumberedAndKept()
        {
            var store = new SafirDataStore(path);
            // Each record is built after the previous save, so the codes come out as 1 and then 2.
            Assert.Null(store.Save(Products, Product(store, "Çay"), null));
            Assert.Null(store.Save(Products, Product(store, "Kahve"), null));

            Assert.Equal(new[] { "1|Çay", "2|Kahve" }, ReadBack().Select(r => $"{r["StokKodu"]}|{r["UrunAdi"]}"));
        }

        [Fact]
        public void EditedRecordIsStoredInPlace()
        {
            var store = new SafirDataStore(path);
            store.Save(Products, Product(store, "Çay"), null);
            var original = store.GetRecords("products")[0];
            // A copy, and so a different object: Save must find original by reference to replace
            // it in place, keeping its code 1.
            var changed = new Dictionary<string, string>(original) { ["UrunAdi"] = "Yeşil Çay" };

            Assert.Null(store.Save(Products, changed, original));

            Assert.Equal(new[] { "1|Yeşil Çay" }, ReadBack().Select(r => $"{r["StokKodu"]}|{r["UrunAdi"]}"));
        }

        [Fact]
        public void DeletedRecordIsGone()
        {
            var store = new SafirDataStore(path);
            store.Save(Products, Product(store, "Çay"), null);
            store.Save(Products, Product(store, "Kahve"), null);

            // Passes the stored object itself, because Delete removes by reference.
            store.Delete("products", store.GetRecords("products")[0]);

            Assert.Equal(new[] { "Kahve" }, ReadBack().Select(r => r["UrunAdi"]));
        }

        [Fact]
        public void InvalidRecordIsRefusedAndNothingChanges()
        {
            var store = new SafirDataStore(path);
            store.Save(Products, Product(store, "Çay"), null);
            var file = File.ReadAllText(path);
            // Neither invalid record is saved, so both get code 2; a whitespace name fails the
            // required Ürün Adı check before any money field is reached.
            var empty = Product(store, " ");
            var notMoney = Product(store, "Kahve");
            // Every other field stays valid, so only Satış Fiyatı fails, by not parsing as a
            // Turkish amount.
            notMoney["SatisFiyati"] = "on beş";

            Assert.Contains("Ürün Adı", store.Save(Products, empty, null));
            Assert.Contains("Satış Fiyatı", store.Save(Products, notMoney, null));

            Assert.Single(store.GetRecords("products"));
            // Unchanged file text shows that refused saves never reach Write.
            Assert.Equal(file, File.ReadAllText(path));
        }
    }
}
