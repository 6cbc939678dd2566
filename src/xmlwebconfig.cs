/// <summary>
/// Looks up one setting string in the XML settings file under App_Data by walking a fixed element
/// path chosen by the four arguments, and returns the value attribute of the entry whose key
/// attribute matches. The single static method loads and parses the file again on every call. The
/// first argument picks a top-level section (pro, new, bbs or case). The second argument, plus the
/// third for pro only, picks the nested group, and the fourth picks the key. Inside a group only
/// the key and value attributes of each entry count, a later matching entry overwrites an earlier
/// one, and anything not found leaves the result as an empty string.
/// </summary>
public class xmlwebconfig
{
    /// <summary>
    /// 读取NOdes的值
    /// </summary>
    /// <param name="lx">类型</param>
    /// <param name="bintag">最大标签</param>
    /// <param name="childtag">子标签</param>
    /// <param name="tag">子标签下属性</param>
    public static string GetXMLvalue(string lx, string bintag, string childtag, string tag)
    {
        // Holds the result for the whole walk. It starts empty and stays empty when lx matches no
        // branch, when the section, group or key is not found, or when the matched entry's value
        // attribute is itself empty, so a caller cannot tell a missing setting from an empty one.
        // Each match assigns to it without leaving any loop, so the last matching entry in
        // document order is the one returned.
        var indexxml = "";
        // lx is compared case-sensitively and there is no default branch. An lx such as "Pro", or
        // null, matches no case, so the file is never loaded and the method returns "" straight
        // away.
        switch (lx)
        {
            // The pro branch is the deepest path, root > pro > index or inner > group element >
            // entries, and it is the only branch that reads childtag. For example,
            // GetXMLvalue("pro", "index", "isn", "cou") descends to the isn group under index and
            // returns the value attribute of the entry keyed cou.
            case "pro":
                // doc is declared in this case section, but its scope is the whole switch block.
                // The news, bbs and case branches therefore assign to it without redeclaring it,
                // and moving this declaration into a nested block would leave those branches
                // without a variable to assign.
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With the resolver set to null, the load does not fetch external resources the
                // file might reference, such as an external DTD or external entities. Each later
                // branch repeats this line because each one builds its own XmlDocument.
                doc.XmlResolver = null;
                // MapPath goes through HttpContext.Current, which is set only while ASP.NET is
                // handling a request, so a call from a background thread or outside a web request
                // fails with NullReferenceException. Load throws if the file is missing or is not
                // well-formed XML. Nothing is cached, so every lookup reads and parses the whole
                // file.
                doc.Load(System.Web.HttpContext.Current.Server.MapPath("~/App_Data/wtocustmersettoolxml.xml"));
                //读取节点
                System.Xml.XmlNodeList nodelis = doc.DocumentElement.ChildNodes;
                // The foreach casts each child of the root to XmlElement, so the root may hold
                // only element children: a comment placed directly under the root throws
                // InvalidCastException here. Whitespace between elements does not reach the loop,
                // because PreserveWhitespace defaults to false and such whitespace is not kept as
                // nodes.
                foreach (System.Xml.XmlElement nodelist in nodelis)
                {
                    // Every root child named pro is searched, not just the first. If the file held
                    // two pro elements, a match inside the second would overwrite one found in the
                    // first.
                    if (nodelist.Name == "pro")
                    {
                        //读取节点
                        System.Xml.XmlNodeList nodelists = nodelist.ChildNodes;
                        // The same direct cast applies one level down, so pro may contain only
                        // elements. Child names other than index and inner reach the default
                        // branch and their contents are never read.
                        foreach (System.Xml.XmlElement node in nodelists)
                        {

                            // Name is already a string, so ToString changes nothing. The switch
                            // compares exactly, so an element named Index or INDEX is not
                            // recognised and falls to default.
                            switch (node.Name.ToString())
                            {
                                // index holds five groups (isn, ish, ist, iss and isp), and all of
                                // them accept the same sixteen keys. This branch is walked
                                // whatever bintag is, because the bintag and childtag tests sit at
                                // the innermost level rather than here, so a pro lookup for inner
                                // still reads every entry under index.
                                case "index":
                                    System.Xml.XmlNodeList nodeslist = node.ChildNodes;
                                    // Children of index are cast to XmlElement directly, so a
                                    // comment between the group elements throws. Only the loops
                                    // inside each group test the node type before casting.
                                    foreach (System.Xml.XmlElement nodes in nodeslist)
                                    {
                                        // Group names must match exactly. A group that is not
                                        // listed reaches default and is skipped without reading
                                        // its entries.
                                        switch (nodes.Name)
                                        {

                                            // The isn group is entered for any pro lookup that
                                            // reaches index, but its entries change the result
                                            // only when bintag is index and childtag is isn.
                                            case "isn":
                                                //信息IZON
                                                System.Xml.XmlNodeList nodeslistisn = nodes.ChildNodes;
                                                // This loop iterates as XmlNode rather than
                                                // XmlElement, so comments and other non-element
                                                // children of the group do not stop the walk. The
                                                // type test below filters them out.
                                                foreach (System.Xml.XmlNode nodeslistn in nodeslistisn)
                                                {
                                                    // GetType is compared for exact equality with
                                                    // XmlElement, so only element nodes go on to the key
                                                    // lookup. Comment, text and processing-instruction
                                                    // nodes are passed over silently.
                                                    if (nodeslistn.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        // The entry element's own name is never examined,
                                                        // only its attributes. For example, <add key="hh"
                                                        // value="1"/> and <item key="hh" value="1"/> are
                                                        // handled identically.
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)nodeslistn;
                                                        // Every element in the group must carry a key
                                                        // attribute. When it is absent, Attributes["key"]
                                                        // yields null and reading InnerXml throws
                                                        // NullReferenceException, even for an entry the
                                                        // caller did not ask for. This branch reads the key
                                                        // through InnerXml, whereas the news, bbs and case
                                                        // branches read Value; for the plain lowercase keys
                                                        // listed here both give the same text.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            // Each case requires the key to equal both its own
                                                            // label and tag, so in effect the entry is chosen
                                                            // when its key equals tag. A key absent from this
                                                            // list, for example one named abc, is never returned
                                                            // even when tag is abc.
                                                            case "hh":
                                                                // The section and group test is repeated inside
                                                                // every case so that an isn entry counts only when
                                                                // the caller asked for index and isn. The same key
                                                                // in the ish group is guarded by childtag == "ish"
                                                                // instead, so identical keys in different groups
                                                                // never collide.
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        // The matched entry must carry a value attribute,
                                                                        // otherwise Attributes["value"] is null and reading
                                                                        // Value throws. For example, with tag hh and an
                                                                        // entry key="hh" value="300", indexxml becomes
                                                                        // "300", and a second hh entry later in this group
                                                                        // would replace it.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                // This break leaves only the key switch, not the
                                                                // foreach. Scanning continues through the rest of
                                                                // this group, the other groups under index, inner,
                                                                // and any further pro elements.
                                                                break;
                                                            case "cou":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        // For example, GetXMLvalue("pro", "index", "isn",
                                                                        // "cou") against an isn entry key="cou" value="8"
                                                                        // returns "8". The same call with childtag ish
                                                                        // ignores this entry and returns whatever the ish
                                                                        // group holds for cou, or "" if it holds none.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        // The style value is returned exactly as written in
                                                                        // the attribute, with no trimming, so surrounding
                                                                        // spaces in the file reach the caller unchanged.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        // The result is always raw attribute text with no
                                                                        // conversion. A caller that needs a number or a flag
                                                                        // from this key must parse it and must also handle
                                                                        // "" for a missing entry.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        // picw and pich are separate keys, and one call
                                                                        // returns only one of them. A caller that wants both
                                                                        // makes two calls, which loads and parses the file
                                                                        // twice.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pnn":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pnn")
                                                                    {
                                                                        // When tag is pnn but childtag names a different
                                                                        // group, this assignment is skipped. The method
                                                                        // still walks the whole file before returning "" or
                                                                        // that group's value.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "phn":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "phn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pprice":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pprice")
                                                                    {
                                                                        // If the isn group has no pprice entry, nothing is
                                                                        // assigned in this group for that tag. indexxml then
                                                                        // keeps whatever it already holds, which can only
                                                                        // have come from the requested group, so the result
                                                                        // is "".
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvipp":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pvipp")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pli":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pli")
                                                                    {
                                                                        // Because the case label and the tag test compare
                                                                        // the same string, both must change together if a
                                                                        // key is renamed in the file. Changing only the case
                                                                        // label while callers still pass the old tag makes
                                                                        // the lookup always return "".
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pbuy":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pbuy")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pshow":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pshow")
                                                                    {
                                                                        // The pshow lookup works only through the index
                                                                        // groups. The inner groups do not list this key, so
                                                                        // asking for pshow under inner returns "".
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pder":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pder")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pmakasname":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pmakasname")
                                                                    {
                                                                        // pmakasname and pvippname are matched as whole
                                                                        // strings with no prefix matching. A tag of pvipp
                                                                        // therefore selects only the pvipp case above, never
                                                                        // pvippname.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvippname":
                                                                if (bintag == "index" && childtag == "isn")
                                                                {
                                                                    if (tag == "pvippname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                // This is the last of the sixteen keys in isn. Any
                                                                // other key value falls out of the switch with no
                                                                // effect.
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Ends the isn group. Control returns to the loop
                                                // over index's children, which still visits every
                                                // remaining group even though only one group can
                                                // match the given childtag.
                                                break;

                                            //信息end
                                            case "ish":
                                                //新闻
                                                System.Xml.XmlNodeList nodeslistish = nodes.ChildNodes;
                                                // The walk here is the same as for isn, but these
                                                // entries count only when childtag is ish. The loop
                                                // visits them on every pro lookup that reaches
                                                // index, whatever group was asked for.
                                                foreach (System.Xml.XmlNode nodeslishch in nodeslistish)
                                                {
                                                    // Comments placed among the ish entries are skipped
                                                    // here in the same way, so annotating the settings
                                                    // file inside a group does not disturb lookups.
                                                    if (nodeslishch.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)nodeslishch;
                                                        // A missing key attribute in this group throws even
                                                        // when the caller asked for the isn group, because
                                                        // every group under index is read on each pro call.
                                                        // One malformed entry anywhere under index therefore
                                                        // breaks lookups for all of index.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            case "hh":
                                                                // For example, GetXMLvalue("pro", "index", "ish",
                                                                // "hh") passes this test. The same call with bintag
                                                                // inner fails it here and instead tries the matching
                                                                // entry in the inner groups.
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        // With two hh entries in ish, for example value="1"
                                                                        // followed by value="2", the walk assigns "1" and
                                                                        // then "2", and "2" is returned.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "cou":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pnn":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pnn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "phn":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "phn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pprice":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pprice")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                // The pprice value for ish is independent of the
                                                                // pprice value for isn. Both can exist in the file,
                                                                // and childtag alone decides which one is returned.
                                                                break;
                                                            case "pvipp":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pvipp")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pli":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pli")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pbuy":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pbuy")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pshow":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pshow")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pder":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pder")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pmakasname":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pmakasname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvippname":
                                                                if (bintag == "index" && childtag == "ish")
                                                                {
                                                                    if (tag == "pvippname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                // Ends the ish key switch. Its cases differ from isn
                                                                // only in the childtag literal they compare against.
                                                                break;

                                                        }
                                                    }
                                                }
                                                // Leaving ish returns control to the index loop,
                                                // which moves on to ist, iss and isp if those
                                                // elements are present.
                                                break;
                                            //新闻end
                                            case "ist":
                                                //跑腿
                                                System.Xml.XmlNodeList nodeslistist = nodes.ChildNodes;
                                                // The ist entries are walked in the same way, and
                                                // they count only when childtag is ist.
                                                foreach (System.Xml.XmlNode nodelistists in nodeslistist)
                                                {
                                                    if (nodelistists.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)nodelistists;
                                                        // The key attribute is read for every element in
                                                        // this group regardless of the arguments; only the
                                                        // assignment depends on them. The key rule therefore
                                                        // holds here too, even when no caller ever asks for
                                                        // ist.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            case "hh":
                                                                // For example, GetXMLvalue("pro", "index", "ist",
                                                                // "style") with an ist entry key="style" value="3"
                                                                // returns "3". Passing childtag "IST" fails this
                                                                // test because the comparison is case-sensitive.
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "cou":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pnn":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pnn")
                                                                    {
                                                                        // The pnn value for ist is returned only for
                                                                        // childtag ist. Calls for another group are
                                                                        // unaffected by it even when they use the same tag.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "phn":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "phn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pprice":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pprice")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvipp":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pvipp")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pli":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pli")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pbuy":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pbuy")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pshow":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pshow")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pder":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pder")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pmakasname":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pmakasname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvippname":
                                                                if (bintag == "index" && childtag == "ist")
                                                                {
                                                                    if (tag == "pvippname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Ends ist, after which the index loop continues to
                                                // the next group.
                                                break;
                                            //跑腿end
                                            case "iss":
                                                //事件
                                                System.Xml.XmlNodeList nodeslistiss = nodes.ChildNodes;
                                                // The iss entries follow the same layout and count
                                                // only when childtag is iss.
                                                foreach (System.Xml.XmlNode nodeslisst in nodeslistiss)
                                                {
                                                    if (nodeslisst.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)nodeslisst;
                                                        // The dispatch on the key here is the same as in the
                                                        // other index groups. Adding a seventeenth key to
                                                        // one group does not make it readable in the others,
                                                        // because each group keeps its own case list.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            case "hh":
                                                                // For example, GetXMLvalue("pro", "index", "iss",
                                                                // "pbuy") reaches this group's pbuy case. An iss
                                                                // entry key="pbuy" value="0" then yields "0", which
                                                                // is distinct from the "" returned when the entry is
                                                                // absent.
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "cou":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pnn":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pnn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "phn":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "phn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pprice":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pprice")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvipp":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pvipp")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pli":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pli")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pbuy":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pbuy")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pshow":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pshow")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pder":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pder")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pmakasname":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pmakasname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvippname":
                                                                if (bintag == "index" && childtag == "iss")
                                                                {
                                                                    if (tag == "pvippname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Ends iss and returns control to the index loop.
                                                break;
                                            //事件end
                                            case "isp":
                                                //视频
                                                System.Xml.XmlNodeList nodeslistisp = nodes.ChildNodes;
                                                // The isp entries are the last group under index
                                                // that this method reads, and they count only when
                                                // childtag is isp.
                                                foreach (System.Xml.XmlNode nodeslistissp in nodeslistisp)
                                                {
                                                    if (nodeslistissp.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)nodeslistissp;
                                                        // If an isp entry's key attribute holds
                                                        // markup-escaped text, InnerXml returns it in
                                                        // escaped form, so the key would not match the plain
                                                        // case labels below.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            case "hh":
                                                                // For example, GetXMLvalue("pro", "index", "isp",
                                                                // "picw") stops here only for isp entries. An isp
                                                                // entry key="picw" value="120" makes the result
                                                                // "120" unless a later picw entry in isp replaces
                                                                // it.
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "cou":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pnn":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pnn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "phn":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "phn")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pprice":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pprice")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvipp":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pvipp")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pli":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pli")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pbuy":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pbuy")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pshow":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pshow")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pder":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pder")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pmakasname":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pmakasname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pvippname":
                                                                if (bintag == "index" && childtag == "isp")
                                                                {
                                                                    if (tag == "pvippname")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Ends isp. Any group after it under index is still
                                                // visited by the loop.
                                                break;
                                            //视频end
                                            default:
                                                // A group under index with an unlisted name is
                                                // skipped without reading its entries, so those
                                                // entries need no key attribute.
                                                break;
                                            //index end
                                        }
                                    }
                                    // Leaves the index branch. The loop over pro's children
                                    // continues and still walks an inner element if one is
                                    // present.
                                    break;
                                // inner holds two groups, big and small, and each accepts only six
                                // keys: hh, cou, style, ispicset, picw and pich. Keys that the
                                // index groups accept, such as pnn or pprice, have no case here,
                                // so GetXMLvalue("pro", "inner", "big", "pnn") returns "".
                                case "inner":
                                    //Innerpage
                                    System.Xml.XmlNodeList inbignode = node.ChildNodes;
                                    // Children of inner are cast to XmlElement directly, so this
                                    // level must also hold only elements.
                                    foreach (System.Xml.XmlElement inbports in inbignode)
                                    {

                                        // Only big and small are recognised under inner. Any other
                                        // group name reaches default and is skipped.
                                        switch (inbports.Name)
                                        {
                                            // Entries under big count only when bintag is inner
                                            // and childtag is big.
                                            case "big":
                                                //Bigimg
                                                System.Xml.XmlNodeList inbig = inbports.ChildNodes;
                                                // Entries are read as XmlNode and filtered by type,
                                                // as in the index groups, so comments here are
                                                // tolerated.
                                                foreach (System.Xml.XmlNode innobigc in inbig)
                                                {
                                                    if (innobigc.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)innobigc;
                                                        // Each element under big needs a key attribute,
                                                        // which is read through InnerXml as in the index
                                                        // groups.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            case "hh":
                                                                // For example, GetXMLvalue("pro", "inner", "big",
                                                                // "style") matches here. Calling it with bintag
                                                                // index instead fails this test even though inner
                                                                // and index both sit under the same pro element.
                                                                if (bintag == "inner" && childtag == "big")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        // The value attribute must exist on the matched big
                                                                        // entry. Its text is returned as it stands.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "cou":
                                                                if (bintag == "inner" && childtag == "big")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "inner" && childtag == "big")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "inner" && childtag == "big")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "inner" && childtag == "big")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "inner" && childtag == "big")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                // This is the last key big accepts. Entries with
                                                                // other keys are read and then ignored.
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Ends big. The loop over inner's children then
                                                // continues to small.
                                                break;
                                            //bigimg end
                                            case "small":
                                                //Smalemenu
                                                System.Xml.XmlNodeList inssmall = inbports.ChildNodes;
                                                // Entries under small count only when bintag is
                                                // inner and childtag is small.
                                                foreach (System.Xml.XmlNode insmallss in inssmall)
                                                {
                                                    if (insmallss.GetType() == typeof(System.Xml.XmlElement))
                                                    {
                                                        System.Xml.XmlElement eln = (System.Xml.XmlElement)insmallss;
                                                        // The key is read with InnerXml, the same as for
                                                        // big, and a missing key attribute throws here as
                                                        // well.
                                                        switch (eln.Attributes["key"].InnerXml)
                                                        {
                                                            case "hh":
                                                                // For example, GetXMLvalue("pro", "inner", "small",
                                                                // "cou") with a small entry key="cou" value="5"
                                                                // returns "5", independent of any cou entry under
                                                                // big.
                                                                if (bintag == "inner" && childtag == "small")
                                                                {
                                                                    if (tag == "hh")
                                                                    {
                                                                        // When small and big both hold the same key,
                                                                        // childtag alone decides which value is returned,
                                                                        // because each group guards its own assignment.
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "cou":
                                                                if (bintag == "inner" && childtag == "small")
                                                                {
                                                                    if (tag == "cou")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "style":
                                                                if (bintag == "inner" && childtag == "small")
                                                                {
                                                                    if (tag == "style")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "ispicset":
                                                                if (bintag == "inner" && childtag == "small")
                                                                {
                                                                    if (tag == "ispicset")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "picw":
                                                                if (bintag == "inner" && childtag == "small")
                                                                {
                                                                    if (tag == "picw")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                            case "pich":
                                                                if (bintag == "inner" && childtag == "small")
                                                                {
                                                                    if (tag == "pich")
                                                                    {
                                                                        indexxml = eln.Attributes["value"].Value;
                                                                    }
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Ends small and returns control to the loop over
                                                // inner's children.
                                                break;
                                            //smalemenu end
                                            default:
                                                // Any other group under inner is skipped unread.
                                                break;
                                                //innerpageend
                                        }
                                    }
                                    // Leaves inner. The loop over pro's children continues with
                                    // any later index or inner element.
                                    break;
                                default:
                                    // Children of pro other than index and inner are skipped
                                    // without reading their contents.
                                    break;
                            }
                        }
                    }
                }
                // Ends the pro branch only after the whole file has been walked. Nothing stops the
                // walk early, so the cost of a lookup depends on the size of the file rather than
                // on where the match sits.
                break;
            // The news branch reads the root child named new (not news) and uses only bintag and
            // tag, so childtag is ignored and may be any value, including null. For example,
            // GetXMLvalue("news", "indexnew", null, "hc") returns the value of the hc entry under
            // new > indexnew.
            case "news":
                // This reassigns the doc declared in the pro case. Writing the type again here
                // would not compile, because a variable with that name is already in scope for the
                // whole switch block.
                doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                // This reads the same file as the pro branch, since every section lives in that
                // one document. A fresh parse happens on each call here too.
                doc.Load(System.Web.HttpContext.Current.Server.MapPath("~/App_Data/wtocustmersettoolxml.xml"));
                //读取节点
                nodelis = doc.DocumentElement.ChildNodes;
                // The cast rule from the pro branch applies: a non-element child directly under
                // the root throws here.
                foreach (System.Xml.XmlElement nodelist in nodelis)
                {
                    // The element name tested is new while the lx value is news, so the two are
                    // paired only through this literal. Renaming the element in the file alone
                    // makes every news lookup return "".
                    if (nodelist.Name == "new")
                    {
                        //读取节点
                        System.Xml.XmlNodeList nodelists = nodelist.ChildNodes;
                        // Children of new are cast to XmlElement directly, so a comment among them
                        // throws.
                        foreach (System.Xml.XmlElement node in nodelists)
                        {

                            // Only indexnew and innernews are recognised under new. Any other
                            // child reaches default unread.
                            switch (node.Name.ToString())
                            {
                                // There is no group level in this branch: entries sit directly
                                // under indexnew, and the key attribute is read with Value.
                                case "indexnew":
                                    System.Xml.XmlNodeList nodeslist = node.ChildNodes;
                                    // Entries are read as XmlNode and filtered by type, so
                                    // comments among them are skipped.
                                    foreach (System.Xml.XmlNode nodes in nodeslist)
                                    {
                                        if (nodes.GetType() == typeof(System.Xml.XmlElement))
                                        {
                                            System.Xml.XmlElement nodemenu = (System.Xml.XmlElement)nodes;

                                            // Every element under indexnew needs a key attribute,
                                            // because Value on a null attribute throws. Seven keys
                                            // are recognised: hc, cou, yicstyle, picisset, picw,
                                            // pich and style.
                                            switch (nodemenu.Attributes["key"].Value)
                                            {
                                                case "hc":
                                                    // Only bintag is tested here. With lx news and
                                                    // bintag indexnew, an entry is picked purely by its
                                                    // key equalling tag.
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "hc")
                                                        {
                                                            // The matched entry must carry a value attribute,
                                                            // and a later entry with the same key under indexnew
                                                            // replaces an earlier one.
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "cou":
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "cou")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                // yicstyle and style are separate keys with separate
                                                // cases, so asking for style never returns the
                                                // yicstyle entry and the reverse holds too.
                                                case "yicstyle":
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "yicstyle")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                // This branch spells the key picisset while the pro
                                                // branch spells it ispicset. Passing ispicset here
                                                // matches no case and returns "".
                                                case "picisset":
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "picisset")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                ///返回图片宽
                                                case "picw":
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "picw")
                                                        {
                                                            // For example, GetXMLvalue("news", "indexnew", "",
                                                            // "picw") with an entry key="picw" value="200"
                                                            // returns "200".
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                ///返回图片高
                                                case "pich":
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "pich")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                ///返回风格ID
                                                case "style":
                                                    if (bintag == "indexnew")
                                                    {
                                                        if (tag == "style")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // Ends indexnew. The loop over new's children continues to
                                    // innernews.
                                    break;
                                //indexnew
                                case "innernews":

                                    // innernews uses the same seven keys as indexnew, gated on
                                    // bintag innernews. nodelisted is declared in this case and is
                                    // in scope for the rest of this inner switch block.
                                    System.Xml.XmlNodeList nodelisted = node.ChildNodes;
                                    // The type filter here also lets comments sit among the
                                    // innernews entries without error.
                                    foreach (System.Xml.XmlNode nodes in nodelisted)
                                    {
                                        if (nodes.GetType() == typeof(System.Xml.XmlElement))
                                        {
                                            System.Xml.XmlElement nodemenu = (System.Xml.XmlElement)nodes;

                                            // A missing key attribute on any element under
                                            // innernews throws, even when the caller asked for
                                            // indexnew, because both children of new are walked on
                                            // every news call.
                                            switch (nodemenu.Attributes["key"].Value)
                                            {
                                                case "hc":
                                                    // For example, GetXMLvalue("news", "innernews",
                                                    // null, "cou") passes this test and returns the cou
                                                    // entry under innernews, independent of the cou
                                                    // entry under indexnew.
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "hc")
                                                        {
                                                            // The hc value is returned as raw text, and "" is
                                                            // returned when the entry is absent or its value is
                                                            // empty.
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "cou":
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "cou")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "yicstyle":
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "yicstyle")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "picisset":
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "picisset")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "picw":
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "picw")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                ///返回图片高
                                                case "pich":
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "pich")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                ///返回风格ID
                                                case "style":
                                                    if (bintag == "innernews")
                                                    {
                                                        if (tag == "style")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // Ends innernews.
                                    break;
                                //innernews
                                default:
                                    // Any other child of new is skipped unread.
                                    break;
                            }
                        }
                    }
                }
                // Ends the news branch after walking every new element under the root.
                break;
            // The bbs branch reads root > bbs > liyan or bigbbs and, like news, ignores childtag.
            // For example, GetXMLvalue("bbs", "bigbbs", "", "cou") returns the cou entry under
            // bigbbs.
            case "bbs":
                // This is another reassignment of the doc declared in the pro case, and it starts
                // a new parse of the file.
                doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                // As in the other branches, this needs a live HttpContext and a readable,
                // well-formed file.
                doc.Load(System.Web.HttpContext.Current.Server.MapPath("~/App_Data/wtocustmersettoolxml.xml"));
                //读取节点
                nodelis = doc.DocumentElement.ChildNodes;
                foreach (System.Xml.XmlElement nodelist in nodelis)
                {
                    // Every root child named bbs is searched, so a duplicate bbs element can
                    // overwrite an earlier match.
                    if (nodelist.Name == "bbs")
                    {
                        //读取节点
                        System.Xml.XmlNodeList nodelists = nodelist.ChildNodes;
                        // Children of bbs are cast to XmlElement directly, so only elements may
                        // appear there.
                        foreach (System.Xml.XmlElement node in nodelists)
                        {
                            switch (node.Name.ToString())
                            {
                                // liyan recognises only hc and style. Asking for cou here returns
                                // "" even if a cou entry exists, because that key has no case.
                                case "liyan":
                                    // Declared in this case and reused by the bigbbs case below,
                                    // since both share the same switch block scope.
                                    System.Xml.XmlNodeList nodelisted = node.ChildNodes;
                                    foreach (System.Xml.XmlNode nodes in nodelisted)
                                    {
                                        if (nodes.GetType() == typeof(System.Xml.XmlElement))
                                        {
                                            System.Xml.XmlElement nodemenu = (System.Xml.XmlElement)nodes;
                                            // The key is read with Value, and a missing key
                                            // attribute throws.
                                            switch (nodemenu.Attributes["key"].Value)
                                            {
                                                case "hc":
                                                    // For example, GetXMLvalue("bbs", "liyan", null,
                                                    // "style") with an entry key="style" value="2"
                                                    // returns "2".
                                                    if (bintag == "liyan")
                                                    {
                                                        if (tag == "hc")
                                                        {
                                                            // The matched entry must have a value attribute,
                                                            // otherwise this line throws.
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "style":
                                                    if (bintag == "liyan")
                                                    {
                                                        if (tag == "style")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // Ends liyan. The loop continues to bigbbs if it is present.
                                    break;
                                // bigbbs recognises only hc and cou. A style entry here is read
                                // for its key but never returned.
                                case "bigbbs":
                                    // This reassigns the nodelisted declared in the liyan case
                                    // without redeclaring it, which compiles because the two cases
                                    // share one switch block.
                                    nodelisted = node.ChildNodes;
                                    foreach (System.Xml.XmlNode nodes in nodelisted)
                                    {
                                        if (nodes.GetType() == typeof(System.Xml.XmlElement))
                                        {
                                            System.Xml.XmlElement nodemenu = (System.Xml.XmlElement)nodes;

                                            // A missing key attribute throws here too, even for a
                                            // liyan lookup, because both children of bbs are
                                            // walked.
                                            switch (nodemenu.Attributes["key"].Value)
                                            {
                                                case "hc":
                                                    // For example, GetXMLvalue("bbs", "bigbbs", null,
                                                    // "hc") passes this test and returns the bigbbs hc
                                                    // entry, independent of the liyan hc entry.
                                                    if (bintag == "bigbbs")
                                                    {
                                                        if (tag == "hc")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "cou":
                                                    if (bintag == "bigbbs")
                                                    {
                                                        if (tag == "cou")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // Ends bigbbs.
                                    break;
                                default:
                                    // Any other child of bbs is skipped unread.
                                    break;
                            }
                        }
                    }
                }
                // Ends the bbs branch after every bbs element under the root has been walked.
                break;
            // The case branch reads root > case > ny and recognises hc, cou, picisset, picw and
            // pich. It has no style key, so GetXMLvalue("case", "ny", null, "style") returns "".
            case "case":
                // This is again a reassignment of the doc declared in the pro case, with its own
                // fresh parse.
                doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                // The same file, context and well-formedness requirements apply as for the other
                // branches.
                doc.Load(System.Web.HttpContext.Current.Server.MapPath("~/App_Data/wtocustmersettoolxml.xml"));
                //读取节点
                nodelis = doc.DocumentElement.ChildNodes;
                foreach (System.Xml.XmlElement nodelist in nodelis)
                {
                    // Every root child named case is searched. A match in a later case element
                    // overwrites one found in an earlier one.
                    if (nodelist.Name == "case")
                    {
                        //读取节点
                        System.Xml.XmlNodeList nodelists = nodelist.ChildNodes;
                        // Children of case are cast to XmlElement directly, so a comment there
                        // throws.
                        foreach (System.Xml.XmlElement node in nodelists)
                        {
                            switch (node.Name.ToString())
                            {
                                // ny is the only recognised child of case, and its entries sit
                                // directly under it.
                                case "ny":
                                    // Entries are read as XmlNode and filtered by type, so
                                    // comments among them are skipped.
                                    System.Xml.XmlNodeList nodelisted = node.ChildNodes;
                                    foreach (System.Xml.XmlNode nodes in nodelisted)
                                    {
                                        if (nodes.GetType() == typeof(System.Xml.XmlElement))
                                        {
                                            System.Xml.XmlElement nodemenu = (System.Xml.XmlElement)nodes;
                                            // Each element under ny needs a key attribute, which
                                            // is read with Value.
                                            switch (nodemenu.Attributes["key"].Value)
                                            {
                                                case "hc":
                                                    // For example, GetXMLvalue("case", "ny", "",
                                                    // "picisset") with an entry key="picisset" value="1"
                                                    // returns "1", while tag ispicset matches nothing
                                                    // here.
                                                    if (bintag == "ny")
                                                    {
                                                        if (tag == "hc")
                                                        {
                                                            // A later hc entry under ny replaces this value,
                                                            // because the loop keeps running after a match.
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "cou":
                                                    if (bintag == "ny")
                                                    {
                                                        if (tag == "cou")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "picisset":
                                                    if (bintag == "ny")
                                                    {
                                                        if (tag == "picisset")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "picw":
                                                    if (bintag == "ny")
                                                    {
                                                        if (tag == "picw")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                                case "pich":
                                                    if (bintag == "ny")
                                                    {
                                                        if (tag == "pich")
                                                        {
                                                            indexxml = nodemenu.Attributes["value"].Value;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // Ends ny.
                                    break;
                                default:
                                    // Any other child of case is skipped unread.
                                    break;
                            }
                        }
                    }
                }
                // Ends the case branch.
                break;
        }
        // Returns the last value assigned during the walk, or the initial "" if no entry matched.
        return indexxml;
    }
}
