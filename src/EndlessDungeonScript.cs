using System;

// Records of the endless dungeon (area 17).
public class EndlessDungeonScript
{
    public static int AllTimeHighLevel;
    public static DateTime TimeLastAttemptStarted;
}
