public delegate void StateFunction();
