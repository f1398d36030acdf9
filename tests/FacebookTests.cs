/*
 * Checks the Facebook wrapper against the local Graph server that Game.Graph seeds, with Ann (id
 * 1) signed in. Each test fires requests whose callbacks fill locals, then waits with Host.Until
 * for the last awaited value to change. Only then does it compare the results with the seeded
 * users, friendships and scores. Every local starts at a value that the expected answer must
 * change, so a missing callback fails the wait rather than passing quietly.
 */
using System;
using FacebookGraph;
using UnityEngine;
using Xunit;

public class FacebookTests
{
    [Fact]
    public void SignInAndTheGraphCalls()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            UnityFacebook facebook = Game.SignIn();
            Assert.True(facebook.IsLoggedIn);
            FBUserData me = null;
            Texture2D picture = null;
            FBUserData[] friends = null;
            FBUserData[] scores = null;
            int myScore = -1;
            bool? posted = null;
            bool? friendsAllowed = null;
            bool? likesAllowed = null;
            // It starts non-null, so the nobody == null part of the wait holds only once the
            // lookup of the unknown id has answered with null.
            FBUserData nobody = new FBUserData();
            facebook.GetUserData(user => me = user);
            facebook.GetUserData(user => nobody = user, "nobody");
            facebook.GetUserPicture(texture => picture = texture, "me", 75, 75);
            facebook.GetFriends(users => friends = users);
            facebook.GetScores(score => myScore = score);
            facebook.GetScores(users => scores = users);
            facebook.CheckPermission("user_friends", allowed => friendsAllowed = allowed);
            facebook.CheckPermission("user_likes", allowed => likesAllowed = allowed);
            facebook.UpdateSelfUserData();
            facebook.UpdateLeaderUserData();
            // The wait names the answers expected last. It also needs the leader's picture and a
            // positive own score, so UpdateLeaderUserData and UpdateSelfUserData must both have
            // finished before the checks below run.
            Assert.True(Host.Until(() => likesAllowed != null && nobody == null && facebook.Leader != null && facebook.Leader.Picture != null && facebook.User != null && facebook.User.Score > 0, 5));

            Assert.Equal("Ann", me.Name);
            Assert.Equal(75, picture.width);
            Assert.Equal(75, picture.height);
            // Only Bob and Cid are Ann's friends in the seed, so Dan never appears here.
            Assert.Equal(new string[] { "Bob", "Cid" }, Array.ConvertAll(friends, user => user.Name));
            Assert.Equal(30, myScore);
            // Dan's 500 is the highest seeded score but he is no friend, so the list keeps only
            // Ann and her friends, highest first: 50, 30, 10.
            Assert.Equal(new string[] { "Bob 50", "Ann 30", "Cid 10" }, Array.ConvertAll(scores, user => user.Name + " " + user.Score));
            Assert.Equal(30, facebook.User.Score);
            // The leader is the best of that list, Bob with 50, not Dan with 500.
            Assert.Equal("Bob", facebook.Leader.Name);
            Assert.True(friendsAllowed);
            Assert.False(likesAllowed);

            facebook.SetScores(45, done => posted = done);
            Assert.True(Host.Until(() => posted != null, 5));
            Assert.True(posted);
            // Id 1 is Ann, so the server now holds the posted 45 in place of her seeded 30.
            Assert.Equal(45, graph.GetScore(graph.AppId, "1"));

            facebook.Logout();
            Assert.False(facebook.IsLoggedIn);
            Assert.Null(facebook.User);
        }
    }

    [Fact]
    public void TheScoresListGivesThisAppsEntry()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            // Ann gets 99 under a different app id. Because 30 is expected below, that entry must
            // be skipped.
            graph.SetScore("other-app", "1", 99);
            UnityFacebook facebook = Game.SignIn();
            int score = -1;
            facebook.GetScores(result => score = result);
            Assert.True(Host.Until(() => score >= 0, 5));
            Assert.Equal(30, score);
        }
    }

    [Fact]
    public void AnExpiredTokenSignsInAgainAndRetries()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            UnityFacebook facebook = Game.SignIn();
            string oldToken = facebook.AccessToken;
            // Every token the server issued is now invalid. The lookup below must still reach Ann,
            // and the wrapper must end up holding a new token.
            graph.ExpireTokens();
            FBUserData me = null;
            facebook.GetUserData(user => me = user);
            Assert.True(Host.Until(() => me != null, 5));
            Assert.Equal("Ann", me.Name);
            Assert.NotEqual(oldToken, facebook.AccessToken);
        }
    }

    [Fact]
    public void AnEmptyScoresListAnswersNull()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            UnityFacebook facebook = Game.SignIn();
            bool answered = false;
            // It starts as an empty array and the wait uses a separate flag, because the expected
            // answer is null itself.
            FBUserData[] scores = new FBUserData[0];
            facebook.GetScores(users => { scores = users; answered = true; }, "app-without-scores");
            Assert.True(Host.Until(() => answered, 5));
            Assert.Null(scores);
        }
    }

    [Fact]
    public void SetScoresWithNoScorePostsTheUsersScore()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            UnityFacebook facebook = Game.SignIn();
            facebook.UpdateSelfUserData();
            Assert.True(Host.Until(() => facebook.User != null, 5));
            facebook.User.Score = 64;
            bool? posted = null;
            // With -1 as the score, the test expects the 64 set on User to be the value posted.
            facebook.SetScores(-1, done => posted = done);
            Assert.True(Host.Until(() => posted != null, 5));
            Assert.Equal(64, graph.GetScore(graph.AppId, "1"));
        }
    }
}
