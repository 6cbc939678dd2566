/*
 * Builds HTML pagination bars for a web page. Calculate takes the requested page from its argument
 * or from the "page" value read through Fetch.Get. It derives the page count from the total and a
 * page size, clamps the current page into range, and stores the total in a name/value collection.
 * InitPager or InitAjaxPager then turns a URL template into links by substituting page numbers for
 * "{p}", and stores the markup in _pagestr for PageStr. Set Total and PageSize, make any SetItem
 * calls, then call Calculate, then one Init method, because a null template is built from the
 * collected items at that point.
 */
using System;
using System.Collections.Specialized;
namespace soldatia {
public class Pager {
	/// <summary>
	/// Divisor in Calculate(), so it must be nonzero there; it is also used for PreviousRecords and
	/// the displayed "per page" count.
	/// </summary>
	public int _pagesize = 10;
	public int _currentPage = 1;
	public int _maxpage = 1;
	public int _total = 0;
	/// <summary>
	/// Zero selects the compact ±3 bar; any other value selects the ±5 bar with
	/// first/previous/next/last links.
	/// </summary>
	public int _style = 1;
	/// <summary>
	/// Only the Init methods assign this; it stays null until one of them runs.
	/// </summary>
	public string _pagestr;
	public string _url;
	public string _target="_self";
	public bool isShowCounts = true;
	public NameValueCollection _itemColl;
	public void Calculate(){
		Calculate(0);
	}
	
	public void Calculate(int cp){
		// A zero argument means the page number comes from the request; a non-numeric value falls
		// back to page 1.
		if(cp==0){
			string p=Fetch.Get("page");
			_currentPage=RegExp.IsNumeric(p)?int.Parse(p):1;
		}else{
			_currentPage=cp;
		}
		// Ceiling division done by hand: total 25 with size 10 gives 2, the remainder 5 bumps it
		// to 3.
		_maxpage=_total/_pagesize;
		if(_total%_pagesize!=0){
			_maxpage++;
		}
		// An empty result (total 0) still yields one page, so the clamp below never produces page
		// 0. A requested page 7 of 3 becomes 3, and 0 or negative becomes 1.
		_maxpage=Math.Max(_maxpage, 1);
		_currentPage = Math.Max(Math.Min(_currentPage, _maxpage), 1);
		// Adds to Items, so a default URL built later carries "total=" in its query. A second call
		// appends another value under the same key.
		SetItem("total", _total);
	}
	/// <summary>
	/// Same as Calculate(int) except the page count uses per instead of _pagesize, which stays
	/// unchanged for PreviousRecords and the displayed counts.
	/// </summary>
	public void Calculate(int cp, int per){
		if(cp==0){
			string p=Fetch.Get("page");
			_currentPage=RegExp.IsNumeric(p)?int.Parse(p):1;
		}else{
			_currentPage=cp;
		}
		int maxpage=_total/per;
		if(_total%per!=0){
			maxpage++;
		}
		_maxpage=Math.Max(maxpage, 1);
		_currentPage = Math.Max(Math.Min(_currentPage, _maxpage), 1);
		SetItem("total", _total);
	}
	public void InitPager(){
		string s=null;
		// With no URL set, the template becomes path plus collected items plus the placeholder,
		// e.g. "/list.aspx?total=25&page={p}".
		if(_url==null){
			_url = System.Web.HttpContext.Current.Request.FilePath+QueryString+"page={p}";
		}else{
			// Keeps only the first and last '?' segments, so "a?b?c" becomes "a?c". A URL without
			// '?' is kept as is and needs its own "{p}" for links to differ.
			string[] arrurl=_url.Split('?');
			if(arrurl.Length>=2)_url = arrurl[0]+"?"+arrurl[arrurl.Length-1];
		}
		if(_style==0){
			// Window of three pages either side, cut at 1 and _maxpage: current 10 of 20 shows
			// 7..13, plus a leading "1 ..." and a trailing "... 20".
			int starti = _currentPage - 3 < 1 ? 1 : _currentPage - 3;
			int endi = _currentPage + 3 > _maxpage ? _maxpage : _currentPage + 3;
			if(starti > 1){
                s = string.Concat(s, "\r\n\t<a href=\"", SetPage(_url, 1), "\" target=\"", _target, "\" class=\"page\">1</a>\r\n\t<span class=\"page\">...</span>\r\n\t");
			}
			for(int i = starti;i<=endi;i++){
				if(_currentPage == i){
					s += string.Concat("<span class=\"page\" id=\"currentpage\"><b>", i.ToString(), "</b></span>");
				}else{
					s += string.Concat("<a href=\"", SetPage(_url, i), "\" target=\"" + _target + "\" class=\"page\"", ">", i.ToString(), "</a>");
				}
			}
			if(_maxpage > endi){
				s = string.Concat(s, "\r\n\t<span class=\"page\">...</span>\r\n\t<a href=\"", SetPage(_url, _maxpage), "\" target=\"", _target, "\" class=\"page\">", _maxpage.ToString(), "</a>");
			}
            // Text box showing the current page; keydown invokes the client-side GotoPage.
            s = s + "\r\n\t<span class=\"page\"><input type=\"text\" id=\"iPage\" title=\"输入数字回车\" size=\"2\" value=\"" + _currentPage.ToString() + "\" style=\"border:0px;\" onkeydown=\"GotoPage();\"></span>";
			if(isShowCounts){
                s = string.Concat(s, "\r\n\t<span class=\"page\"><font title=\"总记录数\">", _total.ToString(), "</font> | <font title=\"每页显示\">", _pagesize.ToString(), "</font></span>");
			}
			s = string.Concat(s, "\r\n\t<span class=\"page\">", _currentPage.ToString(), "/", _maxpage.ToString(), " 页</span>\r\n\t");
		}else{
			// On page 1 the first and previous entries are plain spans rather than links; the same
			// happens for next and last on the final page, so a single-page result shows all four
			// as spans.
			if(_currentPage==1){
				 s = s + "<span class=\"page\">首页</span><span class=\"page\">上一页</span>";
			}else{
                s = string.Concat(s, "\r\n\t\t<a href=\"", SetPage(_url, 1), "\" target=\"", _target, "\" class=\"page\">首页</a> <a href=\"", SetPage(_url, _currentPage - 1), "\" target=\"", _target, "\" class=\"page\">上一页</a>\r\n\t\t");
			}
			// Wider window of five either side: current 3 of 20 gives 1..8, so only the trailing
			// "... 20" link appears.
			int starti = _currentPage-5<1?1:_currentPage-5,endi=_currentPage+5>_maxpage?_maxpage:_currentPage+5;
			if(starti>1){ s += "<a href=\"" + SetPage(_url, 1) + "\" target=\"" + _target + "\" class=\"page\">1</a>... \r\n\t\t"; }
			for (int i=starti;i<=endi;i++){
					if(_currentPage==i){
						s = s + " <span class=\"page\">" + i.ToString() + "</span> ";
					}else{
						s = s + " <a href=\"" + SetPage(_url, i) + "\" target=\"" + _target + "\"" + " class=\"page\">" + i.ToString() + "</a> ";
					}
			}
			if(_maxpage>endi){
                s = string.Concat(s, "\r\n\t\t... <a href=\"", SetPage(_url, _maxpage), "\" target=\"", _target, "\" class=\"page\">", _maxpage.ToString(), "</a>\r\n\t\t");
			}
			if(_currentPage==_maxpage ){
				 s = s + "<span class=\"page\">下一页</span><span class=\"page\">尾页</span>";
			}else{
                s = string.Concat(s, "<a href=\"", SetPage(_url, _currentPage + 1), "\" target=\"", _target, "\" class=\"page\">下一页</a> <a href=\"", SetPage(_url, _maxpage), "\" target=\"", _target, "\" class=\"page\">尾页</a>");
			}
            s = string.Concat(s, "\r\n\t\t <span class=\"page\"><input type=\"text\" id=\"iPage\" value=\"", _currentPage.ToString(), "\" size=\"3\" style=\"border:0px;\" onkeydown=\"GotoPage('", _target, "');\" /></span>\r\n\t\t<input type=\"button\" value=\"Go\" onclick=\"OnGoto('", _target, "')\" name=\"go\" class=\"page\" />");
            s = string.Concat(s, "\r\n\t\t <span class=\"page\">总记录:", _total.ToString(), "</span> <span class=\"page\">每页:", _pagesize.ToString(), "</span><span class=\"page\">总页数:", _maxpage.ToString(), "</span>\r\n\t");
		}
		// Exposes the template to client script twice, as a hidden field and as a sUrl variable,
		// each encoded for its own context.
		s = s + "<input type=\"hidden\" id=\"sUrl\" name=\"sUrl\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(_url) + "\">\r\n\t<script type=\"text/javascript\" language=\"javascript\">sUrl='" + System.Web.HttpUtility.JavaScriptStringEncode(_url) + "';</script>\r\n\t";
		_pagestr = s;
	}
	/// <summary>
	/// Same layout as InitPager, but every link also gets an onclick that calls AjaxPage with the
	/// "divid" item and returns false to cancel normal navigation. Neither style emits the page
	/// input box, and the long style has no Go button.
	/// </summary>
	public void InitAjaxPager(){
		string s=null;
		if(_url==null){
			_url = System.Web.HttpContext.Current.Request.FilePath+QueryString+"page={p}";
		}else{
			string[] arrurl=_url.Split('?');
			if(arrurl.Length>=2)_url = arrurl[0]+"?"+arrurl[arrurl.Length-1];
		}
		if(_style==0){
			int starti = _currentPage - 3 < 1 ? 1 : _currentPage - 3;
			int endi = _currentPage + 3 > _maxpage ? _maxpage : _currentPage + 3;
			if(starti > 1){
                // "divid" must be added through SetItem beforehand, so it arrives URL-encoded. A
                // missing key yields null, which concatenates as an empty string.
                s = string.Concat(s, "\r\n\t<a href=\"", SetPage(_url, 1), "\" target=\"", _target, "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" class=\"page\">1</a>\r\n\t<span class=\"page\">...</span>\r\n\t");
			}
			for(int i = starti;i<=endi;i++){
				if(_currentPage == i){
					s += string.Concat("<span class=\"page\" id=\"currentpage\"><b>", i.ToString(), "</b></span>");
				}else{
					s += string.Concat("<a href=\"", SetPage(_url, i), "\" target=\"" + _target + "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" class=\"page\"", ">", i.ToString(), "</a>");
				}
			}
			if(_maxpage > endi){
                s = string.Concat(s, "\r\n\t<span class=\"page\">...</span>\r\n\t<a href=\"", SetPage(_url, _maxpage), "\" target=\"", _target, "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" class=\"page\">", _maxpage.ToString(), "</a>");
			}
			if(isShowCounts){
                s = string.Concat(s, "\r\n\t<span class=\"page\"><font title=\"总记录数\">", _total.ToString(), "</font> | <font title=\"每页显示\">", _pagesize.ToString(), "</font></span>");
			}
			s = string.Concat(s, "\r\n\t<span class=\"page\">", _currentPage.ToString(), "/", _maxpage.ToString(), " 页</span>\r\n\t");
		}else{
			if(_currentPage==1){
				 s = s + "<span class=\"page\">首页</span><span class=\"page\">上一页</span>";
			}else{
                s = string.Concat(s, "\r\n\t\t<a href=\"", SetPage(_url, 1), "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" target=\"", _target, "\" class=\"page\">首页</a> <a href=\"", SetPage(_url, _currentPage - 1), "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" target=\"", _target, "\" class=\"page\">上一页</a>\r\n\t\t");
			}
			int starti = _currentPage-5<1?1:_currentPage-5,endi=_currentPage+5>_maxpage?_maxpage:_currentPage+5;
            if (starti > 1) { s = string.Concat(s, "<a href=\"", SetPage(_url, 1), "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" target=\"", _target, "\" class=\"page\">1</a>... \r\n\t\t"); }
			for (int i=starti;i<=endi;i++){
					if(_currentPage==i){
						s = s + " <span class=\"page\">" + i.ToString() + "</span> ";
					}else{
						s = s + " <a href=\"" + SetPage(_url, i) + "\" onclick=\"AjaxPage(this, '" + Items.Get("divid") + "');return false;\" target=\"" + _target + "\"" + " class=\"page\">" + i.ToString() + "</a> ";
					}
			}
			if(_maxpage>endi){
                s = string.Concat(s, "\r\n\t\t... <a href=\"", SetPage(_url, _maxpage), "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" target=\"", _target, "\" class=\"page\">", _maxpage.ToString(), "</a>\r\n\t\t");
			}
			if(_currentPage==_maxpage ){
				 s = s + "<span class=\"page\">下一页</span><span class=\"page\">尾页</span>";
			}else{
                s = string.Concat(s, "<a href=\"", SetPage(_url, _currentPage + 1), "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" target=\"", _target, "\" class=\"page\">下一页</a> <a href=\"", SetPage(_url, _maxpage), "\" onclick=\"AjaxPage(this, '", Items.Get("divid"), "');return false;\" target=\"", _target, "\" class=\"page\">尾页</a>");
			}
            s = string.Concat(s, "\r\n\t\t <span class=\"page\">总记录:", _total.ToString(), "</span> <span class=\"page\">每页:", _pagesize.ToString(), "</span><span class=\"page\">总页数:", _maxpage.ToString(), "</span>\r\n\t");
		}
		// The template is emitted here as in InitPager, even though Ajax links navigate through
		// onclick.
		s = s + "<input type=\"hidden\" id=\"sUrl\" name=\"sUrl\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(_url) + "\">\r\n\t<script type=\"text/javascript\" language=\"javascript\">sUrl='" + System.Web.HttpUtility.JavaScriptStringEncode(_url) + "';</script>\r\n\t";
		_pagestr = s;
	}
	public void SetItem(string name, object value){
		// Values are URL-encoded on the way in, so QueryString can concatenate them directly;
		// value must be non-null because ToString is called on it.
		Items.Add(name, System.Web.HttpContext.Current.Server.UrlEncode(value.ToString()));
	}
	public void SetItem(string name, string value){
		Items.Add(name, System.Web.HttpContext.Current.Server.UrlEncode(value));
	}
	public string SetPage(string s, int i){
		if (s!=null){
			// Replaces every "{p}" occurrence, so a template may hold the page number more than
			// once; a null template gives null.
			return s.Replace("{p}", i.ToString());
		}
		return null;
	}
	
	//----------属性-------------------------
	public int PageSize {
		get{
			return _pagesize;
		}
		set{
			_pagesize=value;
		}
	}
	
	public int CurrentPage {
		get{
			return _currentPage;
		}
		set{
			_currentPage=value;
		}
	}
	public int MaxPage {
		get{
			return _maxpage;
		}
		set{
			_maxpage=value;
		}
	}
	
	public int Total {
		get{
			return _total;
		}
		set{
			_total=value;
		}
	}
	
	public int Style {
		get{
			return _style;
		}
		set{
			_style=value;
		}
	}
	public string PageStr {
		get{
			return _pagestr;
		}
	}
	public string Url {
		get{
			return _url;
		}
		set{
			_url=value;
		}
	}
	public bool ShowCounts {
		get{
			return isShowCounts;
		}
		set{
			isShowCounts=value;
		}
	}
	
	/// <summary>
	/// Count of records before the current page, e.g. page 3 with size 10 gives 20; after Calculate
	/// the page is at least 1, so this is never negative.
	/// </summary>
	public int PreviousRecords {
		get{
			return _pagesize*(_currentPage-1);
		}
	}
	
	public string QueryString {
		get{
			// The result always ends in "?" or "&", so "page={p}" can be appended directly: with
			// no items it is just "?".
			string qs="?";
			// Tests the field rather than Items so that reading the query does not create an empty
			// collection.
			if(_itemColl!=null){
				foreach (string key in Items.AllKeys) {
					qs = qs + key+"="+Items[key]+"&";
				}
			}
			return qs;
		}
	}
	NameValueCollection Items {
		get{
			// Created lazily on first use; SetItem and Items.Get in the Ajax markup both go
			// through here.
			if(_itemColl==null){
				_itemColl=new NameValueCollection();
			}
			return _itemColl;
		}
	}
}}
