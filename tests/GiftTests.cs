using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public class GiftTests : IDisposable
{
	string codes = Path.Combine(Path.GetTempPath(), "witch-codes-" + Guid.NewGuid() + ".txt");
	string certificate = Path.Combine(Path.GetTempPath(), "witch-gifts-" + Guid.NewGuid() + ".pem");
	WebApplication server;
	
	// the gift server stand-in on a free loopback port, with the game's gift host mapped to it and its certificate trusted
	public GiftTests()
	{
		// the empty code would give gold if a code cleaned to nothing were ever asked for
		File.WriteAllLines(codes, new[] { "WITCH2012,witchsworkshop,金币,500", "MOONCAT,witchsworkshop,猫咪,1", "FIRE0,witchsworkshop,龙焰,0", "NOSUCHITEM,witchsworkshop,魔法扫帚,1", ",witchsworkshop,金币,900" });
		// Binding to port 0 lets the system choose a free port, which is read and then released
		// for the server.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = GiftServer.Start(codes, port, certificate);
		// The game keeps requesting the gift host's own URL, so HTTPS still checks the name
		// against the generated certificate.
		Environment.SetEnvironmentVariable("WITCH_HOSTS", "gifts.example=127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("WITCH_TRUST", certificate);
	}
	
	public void Dispose()
	{
		// The environment is cleared after the server stops, so later tests reach no server that
		// has stopped.
		server.DisposeAsync().AsTask().Wait();
		Environment.SetEnvironmentVariable("WITCH_HOSTS", null);
		Environment.SetEnvironmentVariable("WITCH_TRUST", null);
		File.Delete(codes);
		File.Delete(certificate);
	}
	
	static Game Store()
	{
		Game game = new Game();
		game.Play("click goStoreBigButton", "wait 1");
		return game;
	}
	
	static string Redeem(Game game, string code)
	{
		game.Play("click ButtonGift", "click yesButton", "type " + code, "wait 2");
		return Game.Text("popupMessage/label");
	}
	
	[Fact]
	public void GiftButtonShowsTheDialogThatLeadsToTheGiftPageOrBackToTheItems()
	{
		using Game game = Store();
		
		game.Play("click ButtonGift");
		Assert.Equal(Language.Get("GIFT_INSTRUCTIONS"), Game.Text("goDropdownDialog/textLabel"));
		Assert.Null(Game.Object("PurchaseSlot1"));
		// Choosing no opens the page link and returns to the items category with its slots.
		Assert.Contains("url: https://www.facebook.com/ExampleGamePage", game.Said("click noButton"));
		Assert.Null(Game.Object("goDropdownDialog"));
		Assert.Equal("道具", Game.Text("CategoryLabel"));
		Assert.NotNull(Game.Object("PurchaseSlot1/Buttons"));
		
		game.Play("click ButtonGift", "click CloseButton");
		Assert.Null(Game.Object("goDropdownDialog"));
		Assert.NotNull(Game.Object("PurchaseSlot1/Buttons"));
	}
	
	[Fact]
	public void TypedKnownCodeGivesItsItemThroughTheStore()
	{
		using Game game = Store();
		
		Assert.Contains("keyboard: open", game.Said("click ButtonGift", "click yesButton"));
		Assert.Equal(Language.Get("GIFT_CODE"), Game.Text("goDropdownDialog/textLabel"));
		Assert.Null(Game.Object("yesButton"));
		// Spaces, the dash and the mark are dropped, and the server matches "witch2012" to
		// WITCH2012 without regard to case, giving 500 gold.
		game.Play("type witch-2012 !", "wait 2");
		Assert.Equal(string.Format(Language.Get("GIFT_ITEMS_GIFTED"), "金币", 500), Game.Text("popupMessage/label"));
		Assert.Equal("500", Game.Text("Store/goldLabel"));
		Assert.Null(Game.Object("goDropdownDialog"));
		
		// A quantity of 0 still gives one item and the singular message.
		Assert.Equal(string.Format(Language.Get("GIFT_ITEM_GIFTED"), "龙焰"), Redeem(game, "FIRE0"));
		Assert.Equal("You own: 1", Game.Text("PurchaseSlot1/YouOwnLabel"));
		Assert.Equal(string.Format(Language.Get("GIFT_ITEM_GIFTED"), "猫咪"), Redeem(game, "mooncat"));
		game.Play("click 3");
		Assert.NotNull(Game.Object("PurchaseSlot1/ActiveBox"));
		Assert.Null(Game.Object("PurchaseSlot1/Buttons"));
	}
	
	[Fact]
	public async System.Threading.Tasks.Task RedeemedUnknownAndEmptyCodesAndADownServerAreRefused()
	{
		using Game game = Store();
		
		Redeem(game, "WITCH2012");
		Assert.Equal(Language.Get("GIFT_ALREADY_REDEEMED"), Redeem(game, "witch2012"));
		// Redeemed codes are kept in the prefs file, so a new start still refuses WITCH2012.
		game.Restart();
		game.Play("click goStoreBigButton", "wait 1");
		Assert.Equal(Language.Get("GIFT_ALREADY_REDEEMED"), Redeem(game, "WITCH2012"));
		
		Assert.Equal(Language.Get("GIFT_INVALID"), Redeem(game, "NOPE"));
		// The server knows NOSUCHITEM, but the game does not know its item, so it is refused.
		Assert.Equal(Language.Get("GIFT_INVALID"), Redeem(game, "NOSUCHITEM"));
		Assert.Equal(Language.Get("GIFT_INVALID"), Redeem(game, "- ! ?"));
		// The gold still at 500 shows that "- ! ?" did not match the empty code worth 900.
		Assert.Equal("500", Game.Text("Store/goldLabel"));
		await server.StopAsync();
		// With the server stopped the request fails, and no pet is given, as the slot's buttons
		// show after the click.
		Assert.Equal(Language.Get("GIFT_INVALID"), Redeem(game, "MOONCAT"));
		game.Play("click 3");
		Assert.NotNull(Game.Object("PurchaseSlot1/Buttons"));
	}
}
