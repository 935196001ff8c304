using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The server reply format as the record list, ranking and board read it.
public class TextFileTests
{
	const string REPLY = "#2 3 1 4\nKim\nkr\n\n#1 101 0 2 5\n#10 7 202612131200 1 33 102 31 60 1 0\n\\#Lee\n#3 64 32\n0,2,3|1,2,2\n0,2,1|\n";

	[Fact]
	public void ScenesAreFoundByIdAndInOrder()
	{
		csTextFile f = new csTextFile(REPLY.Replace("\n", "\r\n"));
		Assert.Equal(3, f.getIntArg(0));		// the first scene is current before any readScene
		Assert.True(f.readScene(1));
		Assert.Equal(5, f.getIntArg(3));
		Assert.Equal(0, f.getIntArg(9));		// a missing argument
		Assert.True(f.readNextScene());
		Assert.Equal(202612131200L, f.getLongArg(1));
		Assert.Equal("#Lee", f.readNextLine());	// the escape of a line starting with '#'
		Assert.Equal(string.Empty, f.readNextLine());
		Assert.True(f.readScene(2));
		Assert.Equal("Kim", f.readNextLine());
		Assert.Equal("kr", f.readNextLine());
		Assert.Equal("", f.readNextLine());
		Assert.False(f.readScene(49));
		Assert.True(f.readScene(3));
		Assert.Equal("0,2,3|1,2,2|0,2,1|", f.readWholeSceneText());
		Assert.False(f.readNextScene());
		Assert.Equal(32, f.getIntArg(1));		// the end of scenes keeps the last one current
	}

	[Fact]
	public void CopyKeepsItsOwnPlaceAndClearEmpties()
	{
		csTextFile src = new csTextFile(REPLY);
		csTextFile cache = new csTextFile();
		Assert.True(cache.IsEmpty());
		src.readScene(3);
		cache.Copy(src);
		Assert.Equal(3, cache.getIntArg(0));	// a copy starts at the first scene
		Assert.True(cache.readScene(10));
		Assert.Equal(64, src.getIntArg(0));
		src.Clear();
		Assert.True(src.IsEmpty());
		Assert.False(cache.IsEmpty());
		Assert.Equal(0, src.getIntArg(0));
	}

	[Fact]
	public void Base64KeyIsUrlSafeWithoutPadding()
	{
		Assert.Equal("Pz8-Pw", csTextFile.StringToBase64URLSafe("??>?"));
		Assert.Equal("7ZWc", csTextFile.StringToBase64URLSafe("한"));
		Assert.Equal("w7_Dvz8", csTextFile.StringToBase64URLSafe("\u00ff\u00ff?"));
	}
}
