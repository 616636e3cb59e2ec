// Ends the session; the game fills in the callback.
FB_Logout(/*callback*/);
