/*
 * Starts a WPF stock, warehouse and sales application whose main window is built entirely from a
 * declarative definition rather than hand-written screens. At startup it installs two global
 * exception handlers, runs the license check, then creates the main window. MainWindow hands the
 * base window a SafirAppDefinition made of nine modules, each a list of field definitions built by
 * the Module and Field helpers. The only state shared across the app is the static IsDarkTheme
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SafirAppFramework;

namespace PellaVex
{
    public partial class App : Application
    {
        /// <summary>
        /// Process-wide theme flag, false until SetTheme is called. It can be read from anywhere
        /// but only written through SetTheme.
        /// </summary>
        public static bool IsDarkTheme { get; private set; } = false;

        /// <summary>
        /// Only assigns the flag. It is a plain auto-property with no change event, so nothing is
        /// told when the value changes.
        /// </summary>
        public static void SetTheme(bool isDarkTheme)
        {
            IsDarkTheme = isDarkTheme;
        }

        /// <summary>
        /// Called once when the application starts. The order is: base startup, then the exception
        /// handlers, then the license check, then the window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The base call raises the Startup event before any of this method's own setup runs.
            base.OnStartup(e);

            // Catches exceptions thrown on the UI dispatcher thread once the dispatcher is
            // processing, which includes exceptions from every module screen.
            this.DispatcherUnhandledException += (s, ex) => 
            {
                // Marking the exception handled stops WPF from shutting the application down.
                // Execution continues after the failed operation, which is what the message
                // promises.
                ex.Handled = true;
                // Only the exception's Message is shown. The type and stack trace are not
                // displayed or logged here.
                MessageBox.Show($"Beklenmedik bir hata oluştu:\n\n{ex.Exception.Message}\n\nUygulama çalışmaya devam edecek.", 
                                "Safir – Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            };

            // Handles exceptions from faulted tasks that were never awaited or read, raised when
            // such tasks are finalized.
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, ex) =>
            {
                // Marking it observed swallows the exception with no message or log, so these
                // failures pass silently.
                ex.SetObserved();
            };

            // Runs after both handlers are registered and before any window exists. The product
            // name and version passed here are the same literals used in BuildDefinition, so both
            // places must be kept in sync.
            SafirLicenseCore.SafirLicense.ValidateLicenseAtStartup("PellaVex", "2.6.0");

            // In WPF the first window created becomes Application.MainWindow by default, so this
            // window drives the default shutdown.
            new MainWindow().Show();
        }
    }

    /// <summary>
    /// Holds no logic of its own. All behaviour comes from the base window, driven by the
    /// definition passed to its constructor.
    /// </summary>
    public class MainWindow : DetailedSafirWindow
    {
        /// <summary>
        /// BuildDefinition must be static because it runs in the base-constructor initializer,
        /// before the instance exists.
        /// </summary>
        public MainWindow()
            : base(BuildDefinition())
        {
        }

        /// <summary>
        /// Builds a new definition object on each call. Every module's first field is a required
        /// autonumber code. Quantity-like fields such as Miktar, MinStok and MevcutStok are
        /// declared as "text", not as a numeric type. Module keys such as "products" and "sales"
        /// must be unique, and field keys only need to be unique within one module; "Urun", "Tarih"
        /// and "Durum" repeat across modules.
        /// </summary>
        private static SafirAppDefinition BuildDefinition()
        {
            // DataFileName names the JSON file used for this app's data. AccentColor is a hex RGB
            // string.
            return new SafirAppDefinition
            {
                AppName = "PellaVex",
                AppVersion = "2.6.0",
                Brand = "PELLAVEX",
                Title = "Gelişmiş Stok, Depo ve Satış Yönetim Sistemi",
                Subtitle = "Ürün, çoklu depo, hızlı satış, barkod, tedarikçi ve cari takip merkezi",
                AccentColor = "#6366F1",
                DataFileName = "pellavex.json",
                Modules = new List<SafirModuleDefinition>
                {
                    Module(
                        "products",
                        "Ürünler",
                        "Ürün",
                        "Ürün kartları, barkod, kategori, fiyat, marka/model ve kritik seviye bilgileri.",
                        Field("StokKodu", "Stok Kodu", "autonumber", true),
                        Field("Barkod", "Barkod / QR Kod", "text"),
                        Field("UrunAdi", "Ürün Adı", "text", true),
                        Field("MarkaModel", "Marka / Model", "text"),
                        Field("Kategori", "Kategori", "select", true, "Market", "Teknik Servis", "Telefon/Tablet", "Bilgisayar", "Nalbur/Hırdavat", "Yedek Parça", "Küçük Ev Aletleri", "Genel Ticaret"),
                        Field("Birim", "Birim", "select", true, "Adet", "Paket", "Kutu", "Kg", "Litre", "Metre"),
                        Field("AlisFiyati", "Alış Fiyatı", "money", true),
                        Field("SatisFiyati", "Satış Fiyatı", "money", true),
                        Field("KdvOrani", "KDV Oranı (%)", "select", false, "0", "1", "10", "20"),
                        Field("MinStok", "Minimum Stok (Uyarı)", "text", true),
                        Field("RafKonumu", "Raf / Depo Konumu", "text")
                    ),
                    Module(
                        "warehouses",
                        "Depolar",
                        "Depo",
                        "Şube depoları, raf lokasyonları ve depo sorumluları yönetimi.",
                        Field("DepoKodu", "Depo Kodu", "autonumber", true),
                        Field("DepoAdi", "Depo Adı / Şube", "text", true),
                        Field("Sorumlu", "Depo Yetkilisi", "text", true),
                        Field("Lokasyon", "Adres / Lokasyon", "text"),
                        Field("Kapasite", "Kapasite (Metrekare/Adet)", "text"),
                        Field("Durum", "Depo Durumu", "select", false, "Aktif", "Pasif", "Sayım Yapılıyor", "Tam Kapasite")
                    ),
                    Module(
                        "movements",
                        "Stok Hareketi",
                        "Hareket",
                        "Stok giriş/çıkış, depolar arası transfer ve sayım düzeltme kayıtları.",
                        Field("FisNo", "Fiş No", "autonumber", true),
                        Field("IslemTipi", "İşlem Tipi", "select", true, "Stok Giriş", "Stok Çıkış", "Depolar Arası Sevk", "Fire / Kayıp", "Sayım Düzeltme"),
                        Field("Tarih", "İşlem Tarihi", "date", true),
                        Field("Urun", "İlgili Ürün", "text", true),
                        Field("Miktar", "Miktar", "text", true),
                        Field("Depo", "Kaynak/İlgili Depo", "text", true),
                        Field("HedefDepo", "Hedef Depo (Transfer ise)", "text"),
                        Field("Aciklama", "Açıklama / Fiş Detayı", "text")
                    ),
                    Module(
                        "sales",
                        "Satış Ekranı",
                        "Satış",
                        "Müşteri bazlı hızlı satış, iskonto, sepet ve faturalama işlemleri.",
                        Field("SatisNo", "Satış Fiş No", "autonumber", true),
                        Field("Musteri", "Müşteri (Cari)", "text", true),
                        Field("Urun", "Satılan Ürün", "text", true),
                        Field("Miktar", "Miktar", "text", true),
                        Field("BirimFiyat", "Birim Fiyat", "money", true),
                        Field("ToplamTutar", "Toplam Satış Tutarı", "money", true),
                        Field("OdemeTuru", "Ödeme Türü", "select", true, "Nakit", "Kredi Kartı", "Havale / EFT", "Cari (Veresiye/Borç)"),
                        Field("Tarih", "Satış Tarihi", "date", true)
                    ),
                    Module(
                        "purchases",
                        "Alış & Tedarik",
                        "Alış",
                        "Tedarikçilerden alınan ürünlerin girişi ve ödeme/borçlandırma kayıtları.",
                        Field("AlisNo", "Alış Fiş No", "autonumber", true),
                        Field("Tedarikci", "Tedarikçi Cari", "text", true),
                        Field("Urun", "Alınan Ürün", "text", true),
                        Field("Miktar", "Miktar", "text", true),
                        Field("AlisFiyati", "Alış Fiyatı", "money", true),
                        Field("ToplamTutar", "Toplam Tutar", "money", true),
                        Field("OdemeTuru", "Ödeme Türü", "select", true, "Nakit", "Kredi Kartı", "Havale", "Cari Borçlanma"),
                        Field("Tarih", "Alış Tarihi", "date", true)
                    ),
                    Module(
                        "customers",
                        "Müşteriler (Cari)",
                        "Müşteri",
                        "Müşteri cari hesapları, borç/alacak takibi ve tahsilat işlemleri.",
                        Field("CariKodu", "Müşteri Kodu", "autonumber", true),
                        Field("AdSoyad", "Müşteri Ad Soyad / Ünvan", "text", true),
                        Field("Telefon", "Telefon Numarası", "text", true),
                        Field("Bakiye", "Cari Bakiye (Müşteri Borcu)", "money"),
                        Field("Durum", "Cari Durum", "select", false, "Aktif", "Pasif", "Kara Liste", "Limit Aşımı"),
                        Field("Adres", "Adres / Fatura Bilgileri", "text")
                    ),
                    Module(
                        "suppliers",
                        "Tedarikçiler",
                        "Tedarikçi",
                        "Tedarikçi firma kartları, güncel borç bakiyeleri ve iletişim detayları.",
                        Field("TedarikciKodu", "Tedarikçi Kodu", "autonumber", true),
                        Field("FirmaAdi", "Firma Ünvanı", "text", true),
                        Field("Yetkili", "Firma Sorumlusu", "text", true),
                        Field("Telefon", "İletişim Telefonu", "text", true),
                        Field("Bakiye", "Bakiye (Firmaya Borcumuz)", "money"),
                        Field("Durum", "Durum", "select", false, "Aktif", "Pasif"),
                        Field("VergiNo", "Vergi Dairesi & No", "text")
                    ),
                    Module(
                        "alerts",
                        "Kritik Stoklar",
                        "Uyarı",
                        "Minimum limitin altına inmiş ürünler ve otomatik sipariş önerileri.",
                        Field("UyariNo", "Tespit Fişi", "autonumber", true),
                        Field("Tarih", "Tespit Tarihi", "date", true),
                        Field("Urun", "Kritik Ürün", "text", true),
                        Field("MevcutStok", "Mevcut Stok Miktarı", "text", true),
                        Field("MinSinir", "Minimum Limit", "text", true),
                        Field("SiparisOnerisi", "Sipariş Öneri Miktarı", "text"),
                        Field("Durum", "İşlem Durumu", "select", false, "İşlem Yapılmadı", "Sipariş Geçildi", "Tedarik Aşamasında", "Stok Tamamlandı")
                    ),
                    Module(
                        "reports",
                        "Stok Raporları",
                        "Rapor",
                        "Günlük kâr/zarar, envanter maliyeti ve ürün hareket analiz raporları.",
                        Field("RaporKodu", "Rapor Ref", "autonumber", true),
                        Field("RaporTuru", "Rapor Türü", "select", true, "Günlük Satış & Kâr Analizi", "En Çok Satan Ürünler", "Mevcut Envanter Toplam Değeri", "Hareketsiz Stok Raporu"),
                        Field("Baslangic", "Başlangıç Tarihi", "date", true),
                        Field("Bitis", "Bitiş Tarihi", "date", true),
                        Field("Durum", "Hazırlanma Durumu", "select", false, "Tamamlandı", "Hazırlanıyor", "Hata"),
                        Field("not", "Rapor Detay Notu", "text")
                    )
                }
            };
        }

        /// <summary>
        /// Reuses its arguments in more than one place: title fills both Title and MetricLabel, and
        /// hint fills both Subtitle and WorkflowHint. The params array is copied into a new list in
        /// the order given, which is the order the fields are listed in.
        /// </summary>
        private static SafirModuleDefinition Module(string key, string title, string singular, string hint, params SafirFieldDefinition[] fields)
        {
            return new SafirModuleDefinition
            {
                Key = key,
                Title = title,
                Subtitle = hint,
                SingularName = singular,
                MetricLabel = title,
                WorkflowHint = hint,
                Fields = new List<SafirFieldDefinition>(fields),
            };
        }

        /// <summary>
        /// Because options follows the optional required flag, a select field that is not required
        /// must pass false explicitly before its options, as with KdvOrani. A call with no options
        /// gets an empty list, not null, because params with no arguments yields an empty array.
        /// </summary>
        private static SafirFieldDefinition Field(string key, string label, string type, bool required = false, params string[] options)
        {
            // Type is a free-form string; the helpers in this code use "autonumber", "text",
            // "select", "money" and "date".
            return new SafirFieldDefinition
            {
                Key = key,
                Label = label,
                Type = type,
                Required = required,
                Options = new List<string>(options),
                Width = key == "not" ? 340 : 190,
            };
        }
    }
}
