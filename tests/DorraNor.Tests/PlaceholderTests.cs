namespace DorraNor.Tests;
