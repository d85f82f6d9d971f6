/*
 * Round-trips AMF messages through the game's own writer and reader, so the two formats must agree
 * field by field. A request built by AMFRequest is parsed back one part at a time. A response with
 * nested arrays, objects and repeated instances is written with AmfWriter, read by AMFResponse and
 * walked with Resolver. A read level object then fills a LevelVO. The header set through the
 * static AMFRequest.addGlobalHeader is shared state, and both requests in the first test carry it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amf;
using Xunit;

public class AmfTests
{
	[Fact]
	public void RequestCarriesGlobalHeaderTargetAndNestedBody()
	{
		Amf3Object user = new Amf3Object();
		user["userId"] = "mobi-42";
		user["userType"] = "mobi";
		// Set before either request is built, and the second request is also read past a header,
		// so the header stays in place for later requests.
		AMFRequest.addGlobalHeader("data", false, user);
		Amf3Array boosters = new Amf3Array();
		boosters.AssociativeArray.Add("joker", 2);
		Amf3Array body = new Amf3Array();
		// The empty List itself is added, not an Amf3Array, yet values[0] is read back as an
		// Amf3Array with an empty dense part.
		body.DenseArray.Add(new Amf3Array().DenseArray);
		body.DenseArray.Add("en");
		body.DenseArray.Add(boosters);
		body.DenseArray.Add(true);
		body.DenseArray.Add(1.5f);
		// The same instance is added twice, and Assert.Same at the end checks that reading gives
		// back one object for both entries.
		body.DenseArray.Add(boosters);

		AmfParser first = new AmfParser(new MemoryStream(new AMFRequest("StoreService", "purchaseItems", body).parsePostData()));
		// The envelope is read strictly in order: version 3, a header count of 1, the header, a
		// body count of 1, then the body. Skipping any read misaligns everything after it.
		Assert.Equal(3, first.ReadInt16());
		Assert.Equal(1, first.ReadInt16());
		AmfHeader header = AmfHeader.Read(first);
		Assert.Equal(1, first.ReadInt16());
		AmfBody call = AmfBody.Read(first);
		AmfParser second = new AmfParser(new MemoryStream(new AMFRequest("LiveService", "getLives").parsePostData()));
		// The second request's envelope is skipped in the same order to reach its body.
		second.ReadInt16(); second.ReadInt16(); AmfHeader.Read(second); second.ReadInt16();
		AmfBody next = AmfBody.Read(second);

		Assert.Equal("data", header.Name);
		Assert.False(header.Required);
		Assert.Equal("mobi-42", ((Amf3Object)header.Value)["userId"]);
		Assert.Equal("mobi", ((Amf3Object)header.Value)["userType"]);
		Assert.Equal("StoreService.purchaseItems", call.Target);
		Assert.Equal("LiveService.getLives", next.Target);
		// Response is a slash followed by a counter, and the later request's counter must be the
		// greater one.
		Assert.Matches("^/[0-9]+$", call.Response);
		Assert.True(int.Parse(next.Response.Substring(1)) > int.Parse(call.Response.Substring(1)));
		// A request made with no arguments carries null content.
		Assert.Null(next.Content);
		List<object> values = ((Amf3Array)call.Content).DenseArray;
		Assert.Empty(((Amf3Array)values[0]).DenseArray);
		Assert.Equal("en", values[1]);
		Assert.Equal(2, ((Amf3Array)values[2]).AssociativeArray["joker"]);
		Assert.Equal(true, values[3]);
		// The float 1.5f is only equal as a boxed double, so numbers come back as doubles.
		Assert.Equal(1.5, values[4]);
		Assert.Same(values[2], values[5]);
	}

	[Fact]
	public void ResponseReadsNestedAnswerWithReferences()
	{
		Amf3Array lives = new Amf3Array();
		lives.AssociativeArray["lives"] = 4.0;
		lives.AssociativeArray["lifeSlots"] = 5;
		Amf3Array levels = new Amf3Array();
		for (int i = 1; i <= 2; i++) {
			Amf3Object level = new Amf3Object();
			level["number"] = i;
			level["stars"] = new List<object> { 100 * i, 200 * i, 300 * i };
			level["properties"] = "{\"mode\":\"puzzle\"}";
			levels.DenseArray.Add(level);
		}
		// The first level is appended again, so the reader must turn the repeat back into the same
		// instance.
		levels.DenseArray.Add(levels.DenseArray[0]);
		Amf3Object answer = new Amf3Object();
		answer["since"] = new DateTime(2015, 3, 1, 12, 0, 0, DateTimeKind.Utc);
		answer["lives"] = lives;
		answer["levels"] = levels;
		// A plain Dictionary is written here and is read back as an Amf3Array with associative
		// entries.
		answer["config"] = new Dictionary<string, object> { { "SUPPORT_EMAIL", "help@example.com" }, { "points_step", 0.25 } };
		answer["timestamp"] = 1700000000L;
		// Each character takes two bytes in UTF-8, so the string's length and its encoded length
		// differ.
		answer["text"] = new string('\u00e9', 100);
		MemoryStream ms = new MemoryStream();
		AmfWriter writer = new AmfWriter(ms);
		// Version 3, zero headers, one body, which is why response.header is null at the end.
		writer.WriteInt16(3);
		writer.WriteInt16(0);
		writer.WriteInt16(1);
		writer.Write(new AmfBody { Target = "/1/onResult", Response = "null", Content = answer });

		AMFResponse response = new AMFResponse();
		response.readData(ms.ToArray());

		object content = response.body.Content;
		Amf3Array readLives = (Amf3Array)Resolver.Resolve(content, "lives");
		Assert.Equal(4.0, (double)readLives.AssociativeArray["lives"]);
		Assert.Equal(5, (int)readLives.AssociativeArray["lifeSlots"]);
		Amf3Array readLevels = (Amf3Array)Resolver.Resolve(content, "levels");
		Assert.Equal(3, readLevels.DenseArray.Count);
		Assert.Same(readLevels.DenseArray[0], readLevels.DenseArray[2]);
		// In the path levels, 1, stars, 1, levels[1] is the level made with i = 2, whose stars are
		// 200, 400, 600, so index 1 gives 400.
		Assert.Equal(400, (int)Resolver.Resolve(content, new string[] { "levels", "1", "stars", "1" }));
		Assert.Equal("{\"mode\":\"puzzle\"}", Resolver.Resolve(content, new string[] { "levels", "1", "properties" }));
		Assert.Equal(0.25, (double)((Amf3Array)Resolver.Resolve(content, "config")).AssociativeArray["points_step"]);
		Assert.Equal("help@example.com", Resolver.Resolve(content, new string[] { "config", "SUPPORT_EMAIL" }));
		Assert.Equal(1700000000.0, Convert.ToDouble(Resolver.Resolve(content, "timestamp")));
		Assert.Equal(new DateTime(2015, 3, 1, 12, 0, 0, DateTimeKind.Utc), Resolver.Resolve(content, "since"));
		Assert.Equal(new string('\u00e9', 100), Resolver.Resolve(content, "text"));
		// A key that is not in the answer resolves to null.
		Assert.Null(Resolver.Resolve(content, "gifts"));
		Assert.Null(response.header);
	}

	[Fact]
	public void LevelFillsFromReadLevelObject()
	{
		Amf3Object level = new Amf3Object();
		level["number"] = 7;
		level["area"] = 1;
		// An object[] of ints, which FillData must turn into the int[] stars.
		level["stars"] = new object[] { 1000, 2000, 3000 };
		level["properties"] = "{}";
		MemoryStream ms = new MemoryStream();
		new AmfWriter(ms).Write(new AmfBody { Target = "t", Response = "r", Content = new List<object> { level, level } });
		List<object> read = ((Amf3Array)AmfBody.Read(new AmfParser(new MemoryStream(ms.ToArray()))).Content).DenseArray;

		LevelVO vo = new LevelVO();
		vo.FillData(read[1]);

		Assert.Equal(7, vo.number);
		Assert.Equal(1, vo.area);
		Assert.Equal(new int[] { 1000, 2000, 3000 }, vo.stars);
		Assert.Equal("{}", vo.properties);
	}
}
