// calendar(kind), called when a date, time or date-and-time field gets the focus: the field becomes
// the browser's own date/time input, in the forms the server reads back (yyyy-MM-dd, HH:mm, yyyy-MM-ddTHH:mm).
function calendar(kind)
{
	var field = document.activeElement;
	if (!field || field.tagName != 'INPUT' || field.readOnly)
		return;
	var type = kind == 'time' ? 'time' : (kind == 'datetime' ? 'datetime-local' : 'date');
	if (field.type == type)
		return;
	var value = field.value.replace(/\//g, '-').replace(' ', 'T');
	field.type = type;
	field.value = type == 'date' ? value.split('T')[0] : value;
	if (field.showPicker)
		try { field.showPicker(); } catch (e) { }
}
