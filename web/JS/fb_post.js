// Posts a score to the user's feed; the game fills in the callback and the values.
FB_Post(/*callback*/, '/*score*/', '/*level*/', '/*user*/', '/*language*/');
