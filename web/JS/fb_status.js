// Asks for the current session; the game fills in the callback.
FB_GetStatus(/*callback*/);
