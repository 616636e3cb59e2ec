// Opens the login dialog; the game fills in the callback and the texts.
FB_Login(/*callback*/, '/*title*/', '/*connect*/', '/*cancel*/');
