/*
 * Supplies localized payment texts from a static dictionary keyed by integer code. The dictionary
 * is built lazily on first use for the current Language.CurrentLanguage. Keys 0 to 5 hold a paying
 * text and purchase templates containing {PRICE}, {COIN} and {ENERGY} placeholders, and the other
 * keys hold result messages shown through TopTip. The table is built once, so a later change of
 * Language.CurrentLanguage does not rebuild it.
 */
using System;
using System.Collections.Generic;

public class BluePayBackCode
{
    /// <summary>
    /// Null until the first call of any public method; each public method checks for null and
    /// builds it before reading.
    /// </summary>
    static Dictionary<int, string> tips;
    
    /// <summary>
    /// Shows the entry for code, or the key 405 entry when code has none. For example, code 503 is
    /// absent from every table, so it shows the 405 text.
    /// </summary>
    public static void ShowTip(int code)
    {
        if (tips == null)
        {
            InitTips();
        }
        string t = null;
        if (tips.TryGetValue(code, out t))
        {
            TopTip.Show(t);
        }
        else
        {
            TopTip.Show(tips[405]);
        }
    }
    
    public static string GetPayingText()
    {
        if (tips == null)
        {
            InitTips();
        }
        // Key 0 holds the paying text in each language table.
        return tips[0];
    }
    
    /// <summary>
    /// The item's buyType cast to int is used directly as the key, choosing among entries 0 to 5.
    /// {PRICE} is replaced with PaymentData.FormatPrice(item.price, payType), {COIN} with buyMoney
    /// and {ENERGY} with buyTili. A template lacking a placeholder is left unchanged by that
    /// Replace, so for key 1 the {ENERGY} replacement has no effect.
    /// </summary>
    public static string GetSMSTip(ShopListItem item,string payType)
    {
        if (tips == null)
        {
            InitTips();
        }
        return tips[(int)item.buyType].Replace("{PRICE}", PaymentData.FormatPrice(item.price,payType)).Replace("{COIN}",item.buyMoney.ToString()).Replace("{ENERGY}",item.buyTili.ToString());
    }
    
    
    /// <summary>
    /// Creates an empty table and fills it only for the names Thai, Vietnamese or Indonesian. Any
    /// other name leaves it empty but non-null, so it is not rebuilt on later calls.
    /// </summary>
    static void InitTips()
    {
        tips = new Dictionary<int, string>();
        
        switch (Language.CurrentLanguage)
        {
            case "Thai":
                InitThai();
                break;
            case "Vietnamese":
                InitVietnamese();
                break;
			case "Indonesian":
				InitIndonesian();
				break;
        }
    }
    
    /// <summary>
    /// Each Init method adds the same key set: 0 to 5, 200, 400, 401, 404, 405, 500 to 502, 504 to
    /// 511, 600 to 602 and 607. Dictionary.Add throws on a duplicate key, and the null check in the
    /// callers ensures each table is filled only once.
    /// </summary>
    static void InitThai()
    {
        tips.Add(0, "กำลังชำระอยู่");
        tips.Add(1, "ตกลงใช้{PRICE}ซื้อเหรียญ{COIN}มั้ย");
        tips.Add(2, "ตกลงใช้{PRICE}ซื้อพลัง{ENERGY}ชาร์จมั้ย");
        tips.Add(3, "ตกลงใช้{PRICE}ซื้อหมายจับมั้ย");
        tips.Add(4, "ตกลงจะใช้{PRICE}บาทซื้อ{COIN}เหรียญและ{ENERGY}ชาร์จมั้ย");
        tips.Add(5, "ตกลงใช้{PRICE}ซื้อปลามั้ย");
        tips.Add(200, "ทำรายการสำเร็จ");
        tips.Add(400, "ขออภัยค่ะ การซื้อล้มเหลว(400) กรุณาลองใหม่ในภายหลัง หรือติดต่อ 02 - 5550100");
        tips.Add(401, "ขออภัยค่ะ การซื้อล้มเหลว(401) กรุณาลองใหม่ในภายหลัง หรือติดต่อ 02 - 5550100");
        tips.Add(404, "ขออภัยค่ะ การซื้อล้มเหลว กรุณาลองใหม่ในภายหลัง หรือติดต่อ 02 - 5550100");
        tips.Add(405, "ความผิดพลาดไม่ทราบ");
        tips.Add(500, "ขออภัยค่ะ การซื้อล้มเหลว(500) กรุณาลองใหม่ในภายหลัง หรือติดต่อ 02 - 5550100");
        tips.Add(501, "ขออภัยค่ะ การซื้อล้มเหลว(501) กรุณาลองใหม่ในภายหลัง หรือติต่อ 02 - 5550100");
        tips.Add(502, "ขออภัยค่ะ การซื้อล้มเหลว(502) กรุณาลองใหม่ในภายหลัง หรือติดต่อ 02 - 5550100");
        tips.Add(504, "ขออภัยค่ะ วันนี้คุณเติมเงินถึงจำนวนที่กำหนดแล้ว กรุณาเติมใหม่วันพรุ่งนี้ค่ะ พบปัญหาติดต่อ 02 - 5550111");
        tips.Add(505, "ขออภัยค่ะ เดือนนี้คุณเติมเงินครบจำนวนที่กำหนดแล้ว กรุณาลองใหม่ในเดือนถัดไปค่ะ พบปัญหาติดต่อ 02 - 5550111");
        tips.Add(506, "ขออภัยค่ะ คุณถูก Block list กรุณาติดต่อที่ 02 - 5550111");
        tips.Add(507, "ขออภัยค่ะ คุณทำรายการติดต่อกันเกินไป กรุณาทำรายการใหม่ในอีกสักครู่ค่ะ");
        tips.Add(508, "PIN ที่ใส่ผิด หรือถูกใช้ไปแล้ว");
        tips.Add(509, "ขออภัย รหัสPIN code ไม่ถูกต้อง กรุณาลองใหม่");
        tips.Add(510, "PIN ที่ใส่นี้หมดอายุแล้ว");
        tips.Add(511, "ขออภัยค่ะ คุณทำรายการไม่ถูกต้อง กรุณาลองใหม่อีกครั้ง");
        tips.Add(600, "ขออภัยค่ะ การซื้อล้มเหลว(600) กรุณาลองใหม่ในภายหลัง หรือติต่อ 02 - 5550100");
        tips.Add(601, "เงินคงเหลือไม่พอ กรุณาเติมเงินแล้วลองใหม่อีกครั้ง");
        tips.Add(602, "การซื้อของคุณทางเครือข่ายบริการล้มเหลว ติดต่อ 02 - 5550100");
        tips.Add(607, "ขออภัยค่ะ การซื้อล้มเหลว กรุณาลองใหม่ในภายหลัง หรือติดต่อ 02 - 5550100");
    }

    /// <summary>
    /// Same keys as InitThai; templates 1 to 5 keep the placeholders so GetSMSTip can fill them.
    /// </summary>
    static void InitVietnamese()
    {
        tips.Add(0, "Đang thực hiện thanh thoán");
        tips.Add(1, "Bạn chắc muốn tốn {PRICE} để mua {COIN} Vàng không");
        tips.Add(2, "Bạn chắc muốn tốn {PRICE} để mua {ENERGY} Thể Lực không");
        tips.Add(3, "Bạn chắc muốn tốn {PRICE} để mua 1 Lệnh Truy Nã không?");
        tips.Add(4, "Bạn chắc muốn tốn {PRICE} để mua {COIN} vàng và {ENERGY} N.lượng không?");
        tips.Add(5, "Bạn chắc muốn tốn {PRICE} để mua 1 cá không?");
        tips.Add(200, "Thanh toan thanh cong");
		tips.Add(400, "Thanh toan khong thanh cong(400), vui long thu lai hoac lien he so 02-5550100.");
		tips.Add(401, "Thanh toan khong thanh cong（401） , vui long thu lai hoac lien he so 02-5550100.");
		tips.Add(404, "Thanh toan khong thanh cong , vui long thu lai hoac lien he so 02-5550100.");
        tips.Add(405, "Lỗi chưa biết");
		tips.Add(500, "Thanh toan khong thanh cong(500), vui long thu lai hoac lien he so 02-5550100.");
		tips.Add(501, "Thanh toan khong thanh cong(501), vui long thu lai hoac lien he so 02-5550100.");
		tips.Add(502, "Thanh toan khong thanh cong(502), vui long thu lai hoac lien he so 02-5550100.");
		tips.Add(504, "Xin loi, ban da nap tien cho tro choi nay qua han muc trong mot ngay, vui long thu lai vao ngay mai.Neu co thac mac, vui long lien he so 02-5550111. ");
		tips.Add(505, "Xin loi, ban da nap tien cho tro choi nay qua han muc trong mot thang, vui long thu lai vao ngay mai. Neu co thac mac, vui long lien he so 02-5550111. ");
		tips.Add(506, "Xin loi, ban nam trong danh sach bi khoa, vui long lien he 02-5550111 neu can.");
		tips.Add(507, "Xin loi, ban khong the thanh toan lien tuc trong 60 gay, vui long thu lai sau.");
		tips.Add(508, "Ma PIN ban nhap khong hop le hoac da duoc su dung");
		tips.Add(509, "Xin loi, ma PIN khong hop le, vui long kiem tra va thu lai.");
		tips.Add(510, "Ma PIN ban nhap da het han");
		tips.Add(511, "Xin loi, dau vao loi, vui long thu lai sau.");
		tips.Add(600, "Thanh toan khong thanh cong (600), vui long thu lai hoac lien he so 02-5550100.");
		tips.Add(601, "Xin loi, tai khoan cua ban khong du, vui long nap tien va thu lai.");
		tips.Add(602, "Xin loi, trang thai tai khoan cua ban khong binh thuong, vui long lien he so 02-5550100.");
		tips.Add(607, "Thanh toan khong thanh cong , vui long thu lai hoac lien he so 02-5550100.");
    }

	/// <summary>
	/// Same keys again; here templates 3 and 5 contain only {PRICE}, so the coin and energy
	/// replacements leave them unchanged.
	/// </summary>
	static void InitIndonesian()
	{
		tips.Add(0, "Sedang membeli");
		tips.Add(1, "Apakah benar bayar {PRICE} untuk membeli chip {COIN}");
		tips.Add(2, "Apakah benar bayar {PRICE} untuk membeli energi {ENERGY}");
		tips.Add(3, "Apakah benar bayar {PRICE} untuk membeli sutar penangkapan?");
		tips.Add(4, "Apakah benar bayar {PRICE} untuk membeli chip {COIN} dan energi {ENERGY}");
		tips.Add(5, "Apakah benar bayar {PRICE} untuk membeli ikan?");
		tips.Add(200, "sukses mengisi");
		tips.Add(400, "gagal mengisi(400), nanti silakan coba lagi, atau hubungi 02-5550100");
		tips.Add(401, "gagal mengisi(401), nanti silakan coba lagi, atau hubungi 02-5550102");
		tips.Add(404, "gagal mengisi, nanti silakan coba lagi , atau hubungi 02-5550102");
		tips.Add(405, "kesalahan yang tidak diketahui");
		tips.Add(500, "gagal mengisi(500), nanti silakan coba lagi, atau hubungi 02-5550103");
		tips.Add(501, "gagal mengisi(501), nanti silakan coba lagi, atau hubungi 02-5550104");
		tips.Add(502, "gagal mengisi(502),  nanti silakan coba lagi, atau hubungi 02-5550105");
		tips.Add(504, "Maaf, Anda sudah membayar lebih dari pembatasan harian untuk game ini, silakan coba lagi besok.Kalau Anda ada pertanyaan, silakan hubungi 02-5550111.");
		tips.Add(505, "Maaf, Anda sudah membayar lebih dari pembatasan bulanan untuk game ini, silakan coba lagi bulan depan.Kalau Anda ada pertanyaan, silakan hubungi 02-5550111.");
		tips.Add(506, "Maaf, Anda berada di daftar blok, silakan hubungi 02-5550111 jika Anda membutuhkan");
		tips.Add(507, "Maaf, Anda tidak boleh mengulangi pembayaran dalam waktu 60 detik, nanti silakan coba lagi");
		tips.Add(508, "PIN yang Anda masukkan tidak valid atau sudah digunakan");
		tips.Add(509, "Maaf, kode PIN Anda tidak valid, silakan konfirmasi dan coba lagi.");
		tips.Add(510, "PIN yang Anda masukkan sudah kadaluarsa");
		tips.Add(511, "Maaf, gagal memasukkan, nanti silakan coba lagi");
		tips.Add(600, "gagal mengisi(600), nanti silakan coba lagi, atau hubungi 02-5550103");
		tips.Add(601, "Maaf, Anda tidak punya keseimbangan yang cukup, silakan lakukan topup dan coba lagi.");
		tips.Add(602, "Maaf, status akun Anda tidak normal, silakan hubungi 02-5550106");
		tips.Add(607, "gagal mengisi, nanti silakan coba lagi , atau hubungi 02-5550102");
	}
}
