/*
 * Produces a random lowercase two-word name, an adjective and a noun joined by a space, which the
 * client uses as its player tag.
 */
using UnityEngine;

class Haikunator 
{
    private static string[] Adjectives = new[] { "ambiguous", "barbarous", "devilish", "fabulous", "fanatical", "fearless", "hysterical", "lyrical", "whispering",
        "amazing", "smartest", "awesome","Charming","optimistic","Loyal","Enthusiastic","Cheerful","great","magnificent",
        "brilliant","talented","wonderful","gloomy","moody","romantic","joyful","cheerful","lucky"};
    private static string[] Nouns = new[] { "Hacker", "coder", "master", "gamer", "madman", "fighter", "programmer", "artist", "clown", "poet", "magician", "prince", "king", "eagle", "bear", "prisoner", "rogue", "rogue" };

    public static string GetName()
    {
        // Range with int arguments excludes the maximum, so the index stays inside the array;
        // ToLower turns entries such as Charming into charming.
        var adjective = Adjectives[UnityEngine.Random.Range(0, Adjectives.Length)];
        var noun = Nouns[UnityEngine.Random.Range(0, Nouns.Length)];
        return adjective.ToLower() + " " + noun.ToLower();
    }
}
