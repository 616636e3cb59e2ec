// Defines the page functions the game's Facebook requests call (through the scripts fb_status.js,
// fb_login.js, fb_logout.js and fb_post.js). Each answers the game with
// GetUnity().SendMessage(objectName, method, text). A user is sent as
// id, name, first name and picture URL separated by tabs; nobody as ''.
// Needs the Facebook JavaScript SDK (FB) on the page.

function FB_UserText(user) {
	return user.id + '\t' + user.name + '\t' + user.first_name + '\t' + user.picture.data.url;
}

function FB_AnswerUser(objectName, method) {
	FB.api('/me', { fields: 'id,name,first_name,picture' }, function (user) {
		GetUnity().SendMessage(objectName, method, (user && !user.error) ? FB_UserText(user) : '');
	});
}

function FB_GetStatus(objectName, method) {
	FB.getLoginStatus(function (response) {
		if (response.status === 'connected') {
			FB_AnswerUser(objectName, method);
		} else {
			GetUnity().SendMessage(objectName, method, '');
		}
	});
}

// Shows a dialog with the title and two buttons; connect opens the Facebook login, cancel
// answers nobody.
function FB_Login(objectName, method, title, connect, cancel) {
	var dialog = document.createElement('div');
	var text = document.createElement('p');
	var connectButton = document.createElement('button');
	var cancelButton = document.createElement('button');
	text.appendChild(document.createTextNode(title));
	connectButton.appendChild(document.createTextNode(connect));
	cancelButton.appendChild(document.createTextNode(cancel));
	dialog.appendChild(text);
	dialog.appendChild(connectButton);
	dialog.appendChild(cancelButton);
	document.body.appendChild(dialog);

	connectButton.onclick = function () {
		document.body.removeChild(dialog);
		FB.login(function (response) {
			if (response.authResponse) {
				FB_AnswerUser(objectName, method);
			} else {
				GetUnity().SendMessage(objectName, method, '');
			}
		});
	};
	cancelButton.onclick = function () {
		document.body.removeChild(dialog);
		GetUnity().SendMessage(objectName, method, '');
	};
}

function FB_Logout(objectName, method) {
	FB.logout(function () {
		GetUnity().SendMessage(objectName, method, 'true');
	});
}

// Answers SUCCESS, NO_SESSION (no session, or another user's) or SERVER_ERROR.
function FB_Post(objectName, method, score, level, user, language) {
	var auth = FB.getAuthResponse();
	if (!auth || auth.userID !== user) {
		GetUnity().SendMessage(objectName, method, 'NO_SESSION');
		return;
	}
	var message = 'Score ' + score + ' on stage ' + level + ' [' + language + ']';
	FB.api('/me/feed', 'post', { message: message }, function (response) {
		if (!response || response.error) {
			GetUnity().SendMessage(objectName, method, (response && response.error && response.error.code === 190) ? 'NO_SESSION' : 'SERVER_ERROR');
		} else {
			GetUnity().SendMessage(objectName, method, 'SUCCESS');
		}
	});
}

/*callback*/
