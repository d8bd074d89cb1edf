// The client functions the workflow form's script calls, in their plainest working form (any browser;
// the original ones used IE's modal dialogs). Included twice by the form, so it only declares.

// A lookup: lists the candidates of a kind (ClientGetData.aspx?source=search) and lets the user pick
// one by its number. Gives {id, name}, or null when nothing is picked.
function GeneralSearch(kind, multi, count, rangeCode, filter, mode)
{
	var url = '../workflow/ClientGetData.aspx?source=search&kind=' + encodeURIComponent(kind)
		+ '&range=' + encodeURIComponent(rangeCode || '') + '&filter=' + encodeURIComponent(filter || '');
	var list = JSON.parse(PostDataText(url, '') || '[]');
	if (list.length == 0)
	{
		alert('Nothing to choose from.');
		return null;
	}
	var text = '';
	for (var i = 0; i < list.length; i++)
		text += (i + 1) + '  ' + list[i].name + '\n';
	var picked = parseInt(prompt(text + '\nNumber:', '1'), 10);
	return picked >= 1 && picked <= list.length ? list[picked - 1] : null;
}

// The text a page answers to a POST of data (synchronous, as the callers expect).
function PostDataText(url, data)
{
	var request = new XMLHttpRequest();
	request.open('POST', url, false);
	request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	request.send(data || '');
	return request.status == 200 ? request.responseText : '';
}

// A page in a dialog (DialogBox.aspx shows it under its title). IE's modal dialog gives the page's
// returnValue; other browsers open a window and give null.
function showDialogBox(dialogboxUrl, url, title, feature)
{
	var box = dialogboxUrl + '?title=' + encodeURIComponent(title || '') + '&url=' + encodeURIComponent(url);
	if (window.showModalDialog)
		return window.showModalDialog(box, null, feature);
	window.open(box, '_blank', 'width=700,height=600,resizable=yes');
	return null;
}

function showDialogBoxReturnArg(dialogboxUrl, url, title, feature, arg)
{
	return showDialogBox(dialogboxUrl, url, title, feature);
}

// A question or message box; 'ok!' when the user agrees.
function KDMsgBox(path, type, info)
{
	if (type == 'question')
		return confirm(info.msg) ? 'ok!' : 'cancel';
	alert(info.msg);
	return 'ok!';
}

// The toolbar of the frame that hosts the form, when the form is the whole window: its buttons call
// the form's toolbar_onitemclick with their ID, as the frame's toolbar did.
var toolbar = { numItems: 0, items: [], getItem: function (i) { return this.items[i]; } };

function createFormToolBar()
{
	if (toolbar.numItems > 0 || !document.forms[0])
		return;
	var bar = document.createElement('div');
	bar.className = 'kdtoolbar';
	var buttons = [['Save', '保存 Save'], ['AgreeTo', '提交 Submit']];
	for (var i = 0; i < buttons.length; i++)
	{
		var button = document.createElement('button');
		button.type = 'button';
		button.setAttribute('ID', buttons[i][0]);
		button.appendChild(document.createTextNode(buttons[i][1]));
		button.onclick = new Function("toolbar_onitemclick('" + buttons[i][0] + "')");
		bar.appendChild(button);
		toolbar.items.push(button);
	}
	toolbar.numItems = toolbar.items.length;
	document.body.insertBefore(bar, document.body.firstChild);
}
