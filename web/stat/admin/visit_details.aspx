<%@ Page Language="C#" AutoEventWireup="false" Inherits="elvidex.admin.Visit_Details" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head>
<title>访问明细</title>
<script type="text/javascript">
function chkPost(select, formName) {
	if (select.value == "") return;
	var form = document.forms[formName];
	form.action = "visit_details.aspx?action=" + select.value;
	form.submit();
}
function selectallcheckbox(formName, allName) {
	var form = document.forms[formName];
	for (var i = 0; i < form.elements.length; i++) {
		if (form.elements[i].name == "id") form.elements[i].checked = form.elements[allName].checked;
	}
}
</script>
</head>
<body>
<%= _visitdetails %>
</body>
</html>
